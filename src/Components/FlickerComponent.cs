/*
 * A read-only component carrying a flicker time, fixed when it is constructed.
 */
using Encompass;

namespace Shmup.Components
{
    public struct FlickerComponent : IComponent
    {
        public FlickerComponent(float time) { this.time = time; }
        public float time { get; }
    }
}
