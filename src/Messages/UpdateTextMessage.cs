/*
 * Replacement text for an entity; only the string is carried, not the font or position.
 */
using Encompass;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Messages
{
    public struct UpdateTextMessage : IMessage
    {
        public Entity entity;
        public string text;

        public UpdateTextMessage(Entity entity, string text)
        {
            this.entity = entity;
            this.text = text;
        }
    }
}
