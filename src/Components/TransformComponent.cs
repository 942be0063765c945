/*
 * A read-only wrapper around a Transform2D. Changing position, rotation or scale means replacing
 * the whole component, as TransformEngine does.
 */
using Encompass;
using Microsoft.Xna.Framework;
using MoonTools.Core.Structs;

namespace Shmup.Components
{
    public struct TransformComponent : IComponent
    {
        public TransformComponent(Transform2D transform) { this.transform = transform; }
        public Transform2D transform { get; }
    }
}
