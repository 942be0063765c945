using System.Numerics;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    /// <summary>
    /// Initial sprite state; position is sent along with it, as TriangleEngine and TulipEngine rely
    /// on it to place new enemies.
    /// </summary>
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
    }
}
