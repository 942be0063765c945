/*
 * Draws the player's ammo gauge in the bottom-left corner of the logical target: a yellow fill
 * whose height follows ammo against maxAmmo, under an animated frame cut from the ammobar sheet.
 * Nothing is drawn while no PlayerComponent exists.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Encompass;
using Shmup.Components;

namespace Shmup.Renderers
{
    public class AmmoRenderer : GeneralRenderer
    {
        /// <summary>
        /// Kept across calls so the frame animation continues from one render to the next.
        /// </summary>
        float animTimer;
        int frame;

        public override void Render()
        {
            if (!SomeComponent<PlayerComponent>())
                return;
            var player = ReadComponent<PlayerComponent>();
            var white16 = Game.GetSprite("white16").Item1;
            var (ammoBar, numFrames, frameTime) = Game.GetSprite("ammobar");

            // Time builds up until it passes frameTime; on the frame that wraps, the timer resets
            // and that frame's elapsed time is not added.
            if (animTimer <= frameTime)
            {
                animTimer += (float)Game.gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                animTimer = 0;
                frame++;
                frame %= numFrames;
            }

            Game.spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null);
            Game.spriteBatch.Draw(
                white16,
                null,
                new Rectangle(4, Game.renderTarget.Height - 32, 16, (int) (96 * ((float) player.ammo / player.maxAmmo))),
                null,
                new Vector2(0, white16.Height),
                0,
                null,
                new Color(247, 226, 107)
            );
            // Each frame is an equal slice of the sheet's width, chosen by the current frame
            // index.
            int ammoWidth = (int)(ammoBar.Width / (float) numFrames);
            Game.spriteBatch.Draw(ammoBar, new Vector2(0, Game.renderTarget.Height-32), null, new Rectangle(ammoWidth * frame, 0, ammoWidth, ammoBar.Height), new Vector2(0, ammoBar.Height), 0, null, Color.White, SpriteEffects.None, 0);
            Game.spriteBatch.End();
        }
    }
}
