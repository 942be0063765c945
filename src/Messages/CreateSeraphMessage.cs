/*
 * Names the entity to set up as a seraph; nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateSeraphMessage : IMessage
    {
        public Entity entity;
    }
}
