/*
 * One Action plus a held flag for that input.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct InputMessage : IMessage
    {
        public bool held;
        public Action action;
    }
}
