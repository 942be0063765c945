/*
 * Holds a bullet's state: its travel direction, speed, which side it damages, an activated flag
 * and the entity that owns it. The Damages enum names the two sides, Enemy and Player.
 */
using System.Numerics;
using Encompass;

namespace Shmup.Components
{
    public enum Damages { Enemy, Player }
    public struct BulletComponent : IComponent
    {
        public Entity owner;
        public bool activated;
        public float speed;
        public Damages damages;
        public Vector2 direction;

        public BulletComponent(Vector2 direction, Damages damages, float speed, bool activated, Entity owner)
        {
            this.direction = direction;
            this.damages = damages;
            this.speed = speed;
            this.activated = activated;
            this.owner = owner;
        }
    }
}
