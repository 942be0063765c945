/*
 * Draws the player's blood meter near the bottom-left corner: a red bar whose height follows blood
 * over requiredBlood, with an animated frame of the "ammobar" strip drawn over it. Nothing is
 * drawn when no player exists.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Components;

namespace Shmup.Renderers
{
    public class BloodRenderer : GeneralRenderer
    {
        /// <summary>
        /// Animation state that persists across Render calls on this renderer instance.
        /// </summary>
        float animTimer = 0f;
        int frame = 0;
        public override void Render()
        {
            if (!SomeComponent<PlayerComponent>())
                return;
            var player = ReadComponent<PlayerComponent>();

            var (white16, _, _) = Game.GetSprite("white16");
            var (ammoBar, ammoFrames, ammoFrametime) = Game.GetSprite("ammobar");

            // The frame advances only on the call after the timer has passed the frame time, and
            // that call's elapsed time is discarded.
            if (animTimer <= ammoFrametime)
                animTimer += (float)Game.gameTime.ElapsedGameTime.TotalSeconds;
            else
            {
                animTimer = 0f;
                frame += 1;
                frame %= ammoFrames;
            }

            Game.spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            // An origin at the texture's bottom makes the bar grow upward from 32 pixels above the
            // bottom edge. For example, blood 30 of 60 required gives 48 of the full 96 pixels.
            Game.spriteBatch.Draw(white16, origin: new Vector2(0f, white16.Height), destinationRectangle: new Rectangle(20, Game.renderTarget.Height-32, 16, (int)(96f * ((float)player.blood / player.requiredBlood))), color: new Color(190, 38, 51));
            int frameWidth = (int)((float)ammoBar.Width/ammoFrames);
            Game.spriteBatch.Draw(ammoBar, origin: new Vector2(0f, ammoBar.Height), position: new Vector2(16f, Game.renderTarget.Height-32f), sourceRectangle: new Rectangle(frameWidth * frame, 0, frameWidth, ammoBar.Height));
            Game.spriteBatch.End();
        }
    }
}
