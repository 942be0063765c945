/*
 * A read-only powerup kind, one of Bullet, Life or Bomb, set at construction.
 */
using Encompass;

namespace Shmup.Components
{
    public enum PowerupType { Bullet, Life, Bomb }
    public struct PowerupComponent : IComponent
    {
        public PowerupComponent(PowerupType type) { this.type = type; }
        public PowerupType type { get; }
    }
}
