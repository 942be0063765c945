/*
 * Names the entity to set up as an ouroboros, with nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateOuroborosMessage : IMessage
    {
        public Entity entity;
    }
}
