/*
 * A component that holds only a display name string.
 */
using Encompass;

namespace Shmup.Components
{
    public struct BossComponent : IComponent
    {
        public string displayName;
    }
}
