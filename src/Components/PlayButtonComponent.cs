using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the PLAY button of the title menu.
    /// </summary>
    public struct PlayButtonComponent : IComponent { }
}
