/*
 * A read-only XNA quaternion rotation for an entity, set only through the constructor.
 */
using Encompass;
using Microsoft.Xna.Framework;

namespace Shmup.Components
{
    public struct Rotation3DComponent : IComponent
    {
        public Rotation3DComponent(Quaternion rot) { rotation = rot; }
        public Quaternion rotation { get; }
    }
}
