/*
 * Names the entity to set up as a tetrahedron, with nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct CreateTetrahedronMessage : IMessage
    {
        public Entity entity;
    }
}
