/*
 * Names the entity to set up as a daffodil; only that.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateDaffodilMessage : IMessage
    {
        public Entity entity;
    }
}
