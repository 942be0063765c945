/*
 * A read-only pairing of a Bonk 2D shape with a colliding flag. Both are fixed when the component
 * is constructed.
 */
using Encompass;
using MoonTools.Core.Bonk;

namespace Shmup.Components
{
    public struct ShapeComponent : IComponent
    {
        public ShapeComponent(IShape2D shape, bool colliding)
        {
            this.shape = shape;
            this.colliding = colliding;
        }

        public bool colliding { get; }
        public IShape2D shape { get; }
    }
}
