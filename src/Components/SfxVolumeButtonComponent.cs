using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the SFX row of the options menu.
    /// </summary>
    public struct SfxVolumeButtonComponent : IComponent { }
}
