/*
 * An entity, a Bonk shape and a colliding flag, matching ShapeComponent's fields.
 */
using Encompass;
using MoonTools.Core.Bonk;

namespace Shmup.Messages
{
    public struct CreateShapeMessage : IMessage
    {
        public bool colliding;
        public IShape2D shape;
        public Entity entity;
    }
}
