using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Holds the single value life.
    /// </summary>
    public struct LifeComponent : IComponent
    {
        public int life;
    }
}
