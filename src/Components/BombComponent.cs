/*
 * An integer marker component; VictoryEngine destroys every entity that carries one.
 */
using Encompass;

namespace Shmup.Components
{
    public struct BombComponent : IComponent
    {
        public int bomb;

        public BombComponent(int bomb) { this.bomb = bomb; }
    }
}
