/*
 * TransformEngine turns this into a new TransformComponent on the entity.
 */
using Encompass;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct CreateTransformMessage : IMessage
    {
        public Entity entity;
        public Transform2D transform;
    }
}
