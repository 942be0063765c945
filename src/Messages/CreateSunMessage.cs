/*
 * Names the entity to set up as a sun; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateSunMessage : IMessage
    {
        public Entity entity;
    }
}
