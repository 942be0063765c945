using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// The player was hit and loses a life.
    /// </summary>
    public struct KillPlayerMessage : IMessage { }
}
