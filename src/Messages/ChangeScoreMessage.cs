using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Amount added to the score.
    /// </summary>
    public struct ChangeScoreMessage : IMessage
    {
        public int amount;
    }
}
