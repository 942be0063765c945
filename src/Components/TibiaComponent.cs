/*
 * Holds one mutable speed field, which is zero by default because there is no constructor.
 */
using Encompass;

namespace Shmup.Components
{
    public struct TibiaComponent : IComponent
    {
        public float speed;
    }
}
