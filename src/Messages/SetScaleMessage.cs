/*
 * A new scale for an entity. TransformEngine keeps the entity's pending or stored position and
 * rotation, and applies scale after all position messages.
 */
using System.Numerics;
using Encompass;

namespace Shmup.Messages
{
    public struct SetScaleMessage : IMessage
    {
        public Vector2 scale;
        public Entity entity;

        public SetScaleMessage(Entity entity, Vector2 scale)
        {
            this.entity = entity;
            this.scale = scale;
        }
    }
}
