/*
 * An entity and a duration, matching the time held in FlickerComponent.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct FlickerMessage : IMessage
    {
        public Entity entity;
        public float time;
    }
}
