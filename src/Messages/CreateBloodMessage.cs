/*
 * Requests blood at a position, with an integer amount and a maximum velocity. The constructor
 * sets all three.
 */
using System.Numerics;
using Encompass;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct CreateBloodMessage : IMessage
    {
        public int amount;
        public Position2D position;
        public float maxVelocity;

        public CreateBloodMessage(int amount, Position2D position, float maxVelocity)
        {
            this.amount = amount;
            this.position = position;
            this.maxVelocity = maxVelocity;
        }
    }
}
