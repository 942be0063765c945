/*
 * Player state: move speed, fire delay, lives, bullet and bomb counts, ammo with its maximum, and
 * blood collected toward a required amount, together with a rank.
 */
using Encompass;
using Shmup.Messages;

namespace Shmup.Components
{
    public struct PlayerComponent : IComponent
    {
        public int blood;
        public int bloodRank;
        public int requiredBlood;
        public int maxAmmo;
        public int ammo;
        public int bombs;
        public int bullets;
        public int lives;
        public float fireDelay;
        public float moveSpeed;

        public PlayerComponent(float moveSpeed, float fireDelay, int lives, int bullets, int bombs, int maxAmmo, int requiredBlood)
        {
            this.moveSpeed = moveSpeed;
            this.fireDelay = fireDelay;
            this.lives = lives;
            this.bullets = bullets;
            this.bombs = bombs;
            // Ammo starts full, equal to maxAmmo. Blood and bloodRank both start at zero.
            this.ammo = maxAmmo;
            this.maxAmmo = maxAmmo;
            this.blood = 0;
            this.bloodRank = 0;
            this.requiredBlood = requiredBlood;
        }
    }
}
