/*
 * Holds one mutable integer score, which defaults to zero because there is no constructor.
 */
using Encompass;

namespace Shmup.Components
{
    public struct ScoreComponent : IComponent
    {
        public int score;
    }
}
