/*
 * Per-entity data with a speed, an integer stopY, a fireDelay and a timer. The constructor takes
 * them in that order, not in the order the fields are declared.
 */
using Encompass;

namespace Shmup.Components
{
    public struct OuroborosComponent : IComponent
    {
        public float fireDelay;
        public float timer;
        public float speed;
        public int stopY;

        public OuroborosComponent(float speed, int stopY, float fireDelay, float timer)
        {
            this.speed = speed;
            this.stopY = stopY;
            this.fireDelay = fireDelay;
            this.timer = timer;
        }
    }
}
