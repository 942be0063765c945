/*
 * Names the entity to set up as a tibia; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateTibiaMessage : IMessage
    {
        public Entity entity;
    }
}
