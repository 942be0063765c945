/*
 * Enemy health: the constructor sets hitPoints and maxHitPoints to the same hp value.
 */
using Encompass;

namespace Shmup.Components
{
    public struct EnemyComponent : IComponent
    {
        public int maxHitPoints;
        public int hitPoints;

        public EnemyComponent(int hp)
        {
            this.hitPoints = hp;
            this.maxHitPoints = hp;
        }
    }
}
