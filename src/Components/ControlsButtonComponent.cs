using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the REBIND CONTROLS row of the options menu.
    /// </summary>
    public struct ControlsButtonComponent : IComponent { }
}
