/*
 * Holds one mutable speed field. There is no constructor, so it defaults to 0.
 */
using Encompass;

namespace Shmup.Components
{
    public struct FishComponent : IComponent
    {
        public float speed;
    }
}
