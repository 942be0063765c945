/*
 * Names the entity to set up as a shrimp; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateShrimpMessage : IMessage
    {
        public Entity entity;
    }
}
