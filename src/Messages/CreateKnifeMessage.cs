/*
 * Names the entity to set up as a knife; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateKnifeMessage : IMessage
    {
        public Entity entity;
    }
}
