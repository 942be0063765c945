/*
 * Text to draw together with the SpriteFont used to draw it.
 */
using Encompass;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Components
{
    public struct TextComponent : IComponent
    {
        public SpriteFont font;
        public string text;
    }
}
