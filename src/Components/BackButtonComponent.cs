using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the BACK row of the options menu.
    /// </summary>
    public struct BackButtonComponent : IComponent { }
}
