/*
 * Pairs an entity with an XNA quaternion for its 3D rotation.
 */
using Encompass;
using Microsoft.Xna.Framework;

namespace Shmup.Messages
{
    public struct CreateRotation3DMessage : IMessage
    {
        public Entity entity;
        public Quaternion rotation;
    }
}
