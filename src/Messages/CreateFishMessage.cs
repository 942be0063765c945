/*
 * Names the entity to set up as a fish; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateFishMessage : IMessage
    {
        public Entity entity;
    }
}
