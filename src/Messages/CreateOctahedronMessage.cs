/*
 * Names the entity to set up as an octahedron, with nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateOctahedronMessage : IMessage
    {
        public Entity entity;
    }
}
