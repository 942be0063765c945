/*
 * Everything needed to spawn a bullet: owner entity, start position, direction, an animated sprite
 * with frame count and frame time, which side it damages, and speed. TriangleEngine and
 * TulipEngine send unit-length directions with speeds of 100 or 150.
 */
using System.Numerics;
using Encompass;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Shmup.Components;

namespace Shmup.Messages
{
    public struct CreateBulletMessage : IMessage
    {
        public Entity owner;
        public Position2D position;
        public Vector2 direction;
        public Texture2D sprite;
        public int frames;
        public float frameTime;
        public Damages damages;
        public float speed;

        public CreateBulletMessage(Entity owner, Damages damages, Vector2 direction, Position2D position, float speed, Texture2D sprite, int frames, float frameTime)
        {
            this.owner = owner;
            this.damages = damages;
            this.direction = direction;
            this.position = position;
            this.speed = speed;
            this.sprite = sprite;
            this.frames = frames;
            this.frameTime = frameTime;
        }
    }
}
