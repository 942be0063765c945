/*
 * Star data with a speed, a fire delay and a timer. The constructor always starts the timer at
 * zero.
 */
using Encompass;

namespace Shmup.Components
{
    public struct StarComponent : IComponent
    {
        public float fireDelay;
        public float timer;
        public float speed;

        public StarComponent(float speed, float fireDelay)
        {
            this.speed = speed;
            this.fireDelay = fireDelay;
            this.timer = 0;
        }
    }
}
