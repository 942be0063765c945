/*
 * Names the entity to set up as a crown; nothing else is carried.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateCrownMessage : IMessage
    {
        public Entity entity;
    }
}
