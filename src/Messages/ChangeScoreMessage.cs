/*
 * A message carrying an integer score change amount.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct ChangeScoreMessage : IMessage
    {
        public int amount;

        public ChangeScoreMessage(int amount) { this.amount = amount; }
    }
}
