/*
 * An immutable component holding a single speed, which only the constructor sets.
 */
using Encompass;

namespace Shmup.Components
{
    public struct DaffodilComponent : IComponent
    {
        public DaffodilComponent(float speed) { this.speed = speed; }
        public float speed { get; }
    }
}
