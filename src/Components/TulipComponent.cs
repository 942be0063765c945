/*
 * Tulip data: speed, stop y, fire delay and a timer. TulipEngine adds frame time to the timer and
 * fires when it reaches fireDelay.
 */
using Encompass;

namespace Shmup.Components
{
    public struct TulipComponent : IComponent
    {
        public float fireDelay;
        public float timer;
        public float speed;
        public int stopY;

        public TulipComponent(float speed, int stopY, float fireDelay, float timer)
        {
            this.speed = speed;
            this.stopY = stopY;
            this.fireDelay = fireDelay;
            this.timer = timer;
        }
    }
}
