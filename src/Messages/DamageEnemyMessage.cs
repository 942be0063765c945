/*
 * The entity to damage and the integer amount of damage.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct DamageEnemyMessage : IMessage
    {
        public Entity entity;
        public int amount;
    }
}
