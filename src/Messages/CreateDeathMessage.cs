/*
 * Names the entity to set up as death; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateDeathMessage : IMessage
    {
        public Entity entity;
    }
}
