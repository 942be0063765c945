// Stand-in for the SpriteBatch.Draw overload of MonoGame 3.7 (every argument after the texture
// optional and nullable), which MonoGame 3.8 no longer has; it forwards to the 3.8 overloads.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class SpriteBatchExtensions
    {
        public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Vector2? position = null, Rectangle? destinationRectangle = null,
            Rectangle? sourceRectangle = null, Vector2? origin = null, float rotation = 0f, Vector2? scale = null, Color? color = null,
            SpriteEffects effects = SpriteEffects.None, float layerDepth = 0f)
        {
            if (destinationRectangle.HasValue)
                spriteBatch.Draw(texture, destinationRectangle.Value, sourceRectangle, color ?? Color.White, rotation, origin ?? Vector2.Zero, effects, layerDepth);
            else
                spriteBatch.Draw(texture, position ?? Vector2.Zero, sourceRectangle, color ?? Color.White, rotation, origin ?? Vector2.Zero, scale ?? Vector2.One, effects, layerDepth);
        }
    }
}
