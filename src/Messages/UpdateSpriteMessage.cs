/*
 * The sprite fields for an existing entity, like CreateSpriteMessage but without position or
 * scale.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;

namespace Shmup.Messages
{
    public struct UpdateSpriteMessage : IMessage
    {
        public Entity entity;
        public Texture2D texture;
        public int layer;
        public bool render;
        public int frame;
        public float frameTime;
        public int frames;
        public Color color;
    }
}
