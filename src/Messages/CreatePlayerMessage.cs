using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks PlayerEngine to start a run with a new player.
    /// </summary>
    public struct CreatePlayerMessage : IMessage { }
}
