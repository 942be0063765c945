using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the TOGGLE FULLSCREEN row of the options menu.
    /// </summary>
    public struct FullscreenButtonComponent : IComponent { }
}
