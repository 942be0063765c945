/*
 * Holds one mutable speed field, which is zero unless assigned because there is no constructor.
 */
using Encompass;

namespace Shmup.Components
{
    public struct KnifeComponent : IComponent
    {
        public float speed;
    }
}
