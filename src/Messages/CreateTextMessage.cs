/*
 * Requests text for an entity: the font, the string and where to place it. These are
 * TextComponent's fields plus a position, and the constructor sets all four.
 */
using Encompass;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct CreateTextMessage : IMessage
    {
        public Entity entity;
        public SpriteFont font;
        public string text;
        public Position2D position;

        public CreateTextMessage(Entity entity, SpriteFont font, string text, Position2D position)
        {
            this.entity = entity;
            this.font = font;
            this.text = text;
            this.position = position;
        }
    }
}
