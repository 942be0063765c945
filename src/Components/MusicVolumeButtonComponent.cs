using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the MUSIC row of the options menu.
    /// </summary>
    public struct MusicVolumeButtonComponent : IComponent { }
}
