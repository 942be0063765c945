/*
 * Draws the first boss's display name in the top-right corner of the render target with a black
 * outline, and draws nothing when no boss exists.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Components;

namespace Shmup.Renderers
{
    public class BossHealthRenderer : GeneralRenderer
    {
        public override void Render()
        {
            if (!SomeComponent<BossComponent>())
                return;
            var (boss, bossEntity) = ReadComponentIncludingEntity<BossComponent>();
            var enemy = GetComponent<EnemyComponent>(bossEntity);

            string text = boss.displayName;
            var bossSize = Game.smallFont.MeasureString(text);

            Vector2 scale = new Vector2(1f);

            // With the origin at the text's centre, this centre point puts the text's right edge
            // on the target's right edge and its top at y 0. For example, text 80 wide on a
            // 320-wide target is centred at 280 and spans 240 to 320.
            Vector2 position = new Vector2(Game.renderTarget.Width - bossSize.X / 2f, bossSize.Y / 2f);
            float offset = 2f;
            Vector2 origin = new Vector2(bossSize.X / 2f, bossSize.Y / 2f);

            Game.spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            // Eight black copies form the outline, each shifted 2 pixels times scale along a
            // diagonal or an axis.
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(offset*scale.X, offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(-offset*scale.X, offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(-offset*scale.X, -offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(offset*scale.X, -offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(offset*scale.X, 0f*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(-offset*scale.X, 0f*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(0f*scale.X, -offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.DrawString(Game.smallFont, text, position + new Vector2(0f*scale.X, offset*scale.Y), Color.Black, 0f, origin, scale, SpriteEffects.None, 1f);

            // The white text is drawn last so it lies over the outline, because the batch's
            // default sort mode draws in call order and every call uses the same layer depth.
            Game.spriteBatch.DrawString(Game.smallFont, text, position, Color.White, 0f, origin, scale, SpriteEffects.None, 1f);
            Game.spriteBatch.End();
        }
    }
}
