/*
 * Everything needed to create a sprite: entity, texture, scale, position, colour, layer and
 * animation fields. The eight-argument constructor fills every field, with white colour and
 * rendering turned on. The seven-argument one chains to it with unit scale and frame 0, then
 * replaces the colour. Object initialisers, as used by TriangleEngine and TulipEngine, bypass both
 * constructors, so callers must set render and colour explicitly there.
 */
using System.Numerics;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Vector2 = System.Numerics.Vector2;

namespace Shmup.Messages
{
    public struct CreateSpriteMessage : IMessage
    {
        public Entity entity;
        public Texture2D texture;
        public Vector2 scale;
        public Position2D position;
        public Color color;
        public int layer;
        public int frame;
        public float frameTime;
        public int frames;
        public bool render;

        public CreateSpriteMessage(Entity entity, Texture2D texture, Position2D position, Color color, int layer, int frames, float frameTime)
            : this(entity, position, texture, Vector2.One, 0, frames, frameTime, layer)
        {
            // Runs after the chained constructor, replacing its white default.
            this.color = color;
        }

        /// <summary>
        /// Colour white, rendered.
        /// </summary>
        public CreateSpriteMessage(Entity entity, Position2D position, Texture2D texture, Vector2 scale, int frame, int frames, float frameTime, int layer)
        {
            this.entity = entity;
            this.position = position;
            this.texture = texture;
            this.scale = scale;
            this.frame = frame;
            this.frames = frames;
            this.frameTime = frameTime;
            this.layer = layer;
            color = Color.White;
            render = true;
        }
    }
}
