/*
 * A single public speed field. It stays zero until set, since no constructor exists.
 */
using Encompass;

namespace Shmup.Components
{
    public struct OctahedronComponent : IComponent
    {
        public float speed;
    }
}
