/*
 * A single public speed field, which is zero unless assigned since there is no constructor.
 */
using Encompass;

namespace Shmup.Components
{
    public struct TetrahedronComponent : IComponent
    {
        public float speed;
    }
}
