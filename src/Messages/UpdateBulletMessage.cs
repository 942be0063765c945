/*
 * A replacement direction and speed for an existing bullet entity.
 */
using System.Numerics;
using Encompass;
using Shmup.Components;

namespace Shmup.Messages
{
    public struct UpdateBulletMessage : IMessage
    {
        public Entity entity;
        public Vector2 newDirection;
        public float newSpeed;
    }
}
