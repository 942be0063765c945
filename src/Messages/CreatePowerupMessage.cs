using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks PowerupEngine for one random powerup.
    /// </summary>
    public struct CreatePowerupMessage : IMessage { }
}
