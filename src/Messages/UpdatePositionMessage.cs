/*
 * Relative movement for an entity. TransformEngine sums several in one frame, so deltas (3,0) and
 * (-1,4) move the entity by (2,4).
 */
using System.Numerics;
using Encompass;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct UpdatePositionMessage : IMessage
    {
        public Entity entity;
        public Vector2 deltaPosition;

        public UpdatePositionMessage(Entity entity, Vector2 deltaPosition)
        {
            this.entity = entity;
            this.deltaPosition = deltaPosition;
        }
    }
}
