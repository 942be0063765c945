/*
 * Sprite drawing data: texture, tint colour, draw layer and a render flag, plus animation state
 * given by the current frame, the frame count and the time per frame.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Components
{
    public struct SpriteComponent : IComponent
    {
        public int frame;
        public int frames;
        public float frameTime;
        public bool render;
        public int layer;
        public Texture2D texture;
        public Color color;

        /// <summary>
        /// The parameter order differs from the field order. All seven fields are assigned.
        /// </summary>
        public SpriteComponent(Texture2D texture, int frame, int frames, float frameTime, Color color, int layer, bool render)
        {
            this.texture = texture;
            this.color = color;
            this.layer = layer;
            this.render = render;
            this.frames = frames;
            this.frameTime = frameTime;
            this.frame = frame;
        }
    }
}
