/*
 * Names the entity to set up as a buskin; it carries nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateBuskinMessage : IMessage
    {
        public Entity entity;
    }
}
