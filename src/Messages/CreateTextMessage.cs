using Encompass;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    /// <summary>
    /// Text entity with its font, string and starting position.
    /// </summary>
    public struct CreateTextMessage : IMessage
    {
        public Entity entity;
        public SpriteFont font;
        public string text;
        public Position2D position;
    }
}
