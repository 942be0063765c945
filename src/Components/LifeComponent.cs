/*
 * An integer life value; VictoryEngine destroys every entity carrying it.
 */
using Encompass;

namespace Shmup.Components
{
    public struct LifeComponent : IComponent
    {
        public int life;

        public LifeComponent(int life) { this.life = life; }
    }
}
