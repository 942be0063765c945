/*
 * Announces a collected powerup by its kind: Bullet, Life or Bomb.
 */
using Encompass;
using Shmup.Components;

namespace Shmup.Messages
{
    public struct GetPowerupMessage : IMessage
    {
        public PowerupType powerupType;
    }
}
