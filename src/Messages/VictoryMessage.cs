using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// The last boss died: the run is won.
    /// </summary>
    public struct VictoryMessage : IMessage { }
}
