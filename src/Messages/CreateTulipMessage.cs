/*
 * TulipEngine reads every one of these and builds a tulip on each entity.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateTulipMessage : IMessage
    {
        public Entity entity;
    }
}
