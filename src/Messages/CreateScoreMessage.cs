using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks ScoreEngine for a new score of 0.
    /// </summary>
    public struct CreateScoreMessage : IMessage { }
}
