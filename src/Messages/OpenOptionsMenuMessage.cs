using Encompass;

namespace Shmup.Messages
{
    /// <summary>
    /// Asks OptionsMenuEngine to open the options menu.
    /// </summary>
    public struct OpenOptionsMenuMessage : IMessage { }
}
