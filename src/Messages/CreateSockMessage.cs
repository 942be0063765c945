/*
 * Names the entity to set up as a sock; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateSockMessage : IMessage
    {
        public Entity entity;
    }
}
