/*
 * TriangleEngine reads one per update and builds the triangle on this entity.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateTriangleMessage : IMessage
    {
        public Entity entity;
    }
}
