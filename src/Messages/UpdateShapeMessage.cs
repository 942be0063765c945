/*
 * A new Bonk shape and colliding flag for an entity.
 */
using Encompass;
using MoonTools.Core.Bonk;

namespace Shmup.Messages
{
    public struct UpdateShapeMessage : IMessage
    {
        public bool colliding;
        public IShape2D shape;
        public Entity entity;
    }
}
