/*
 * Per-entity state for a blood particle: its velocity, how long it has existed, and a falling flag
 * that the constructor sets to true.
 */
using System.Numerics;
using Encompass;

namespace Shmup.Components
{
    public struct BloodComponent : IComponent
    {
        public Vector2 velocity;
        public float lifetime;
        public bool falling;

        public BloodComponent(Vector2 velocity)
        {
            this.velocity = velocity;
            lifetime = 0;
            falling = true;
        }
    }
}
