using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the QUIT button of the title menu.
    /// </summary>
    public struct QuitButtonComponent : IComponent { }
}
