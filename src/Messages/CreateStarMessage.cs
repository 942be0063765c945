/*
 * Names the entity to set up as a star; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateStarMessage : IMessage
    {
        public Entity entity;
    }
}
