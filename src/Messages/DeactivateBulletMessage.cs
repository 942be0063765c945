/*
 * Names a bullet entity to deactivate; it carries nothing else.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct DeactivateBulletMessage : IMessage
    {
        public Entity entity;
    }
}
