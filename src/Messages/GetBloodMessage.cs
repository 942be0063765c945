using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// The player picked up one drop of blood.
    /// </summary>
    public struct GetBloodMessage : IMessage { }
}
