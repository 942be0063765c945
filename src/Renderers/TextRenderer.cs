/*
 * Draws each text entity that has a transform as word-wrapped, outlined lines centred on the
 * transform position. WrapText breaks the string at spaces to fit 95% of the render target width.
 * If the wrapped text in bigFont would take more than 40% of the target height, Render switches to
 * smallFont. Each line is then drawn as white text over an eight-way black outline.
 */
using System;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Components;

namespace Shmup.Renderers
{
    public class TextRenderer : GeneralRenderer
    {
        /// <summary>
        /// Greedy wrap: each word joins the current line unless the line plus the word would exceed
        /// the limit, in which case it starts a new line. Words come from splitting on single
        /// spaces, so runs of spaces yield empty words.
        /// </summary>
        private string WrapText(string str, SpriteFont font)
        {
            var words = str.Split(' ');
            string output = "";

            int i = 0;
            foreach (var word in words)
            {

                // MeasureString on multi-line output returns the widest line's width, so this in
                // effect tests the current line plus the word. If the first word alone is too
                // wide, the result starts with a newline and so has an empty first line.
                if (font.MeasureString(output + word).X > Game.renderTarget.Width * 0.95f)
                {
                    output = output.Trim();
                    output = output + '\n' + word;
                }
                else if (i > 0)
                {
                    output = output + ' ' + word;
                }
                else
                {
                    output = output + word;
                }

                i++;
            }

            return output;
        }
        public override void Render()
        {
            Game.spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            foreach (var (text, entity) in ReadComponentsIncludingEntity<TextComponent>())
            {
                if (!HasComponent<TransformComponent>(entity))
                    continue;

                var transform = GetComponent<TransformComponent>(entity);

                var font = text.font;

                string brokenString = WrapText(text.text, font);
                Vector2 brokenStringSize = font.MeasureString(brokenString);

                // Only bigFont falls back to smallFont. The existing line breaks are turned back
                // into spaces so the smaller font can rewrap to its own line fit.
                if (font == Game.bigFont && brokenStringSize.Y > Game.renderTarget.Height * 0.4f)
                {
                    font = Game.smallFont;
                    brokenString = brokenString.Replace("\n"," ");
                    brokenStringSize = font.MeasureString(brokenString);

                    brokenString = WrapText(brokenString, font);
                }

                Vector2 scale = new Vector2(transform.transform.Scale.X, transform.transform.Scale.Y);

                Vector2 position = new Vector2(transform.transform.Position.X, transform.transform.Position.Y);
                float offset = 2f;

                int i = 0;
                foreach (var line in brokenString.Split('\n'))
                {
                    var thisLine = font.MeasureString(line);
                    // Line i sits i of its own heights below the transform Y. The origin at the
                    // line's centre centres each line horizontally on the transform X.
                    position.Y = transform.transform.Position.Y + i*thisLine.Y;
                    var origin = new Vector2(thisLine.X / 2f, thisLine.Y / 2f);

                    // Rotation turns each line about its own centre, while the lines themselves
                    // stay stacked straight down.
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(offset*scale.X, offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(-offset*scale.X, offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(-offset*scale.X, -offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(offset*scale.X, -offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);

                    Game.spriteBatch.DrawString(font, line, position + new Vector2(offset*scale.X, 0f*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(-offset*scale.X, 0f*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(0f*scale.X, -offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    Game.spriteBatch.DrawString(font, line, position + new Vector2(0f*scale.X, offset*scale.Y), Color.Black, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);

                    Game.spriteBatch.DrawString(font, line, position, Color.White, transform.transform.Rotation, origin, scale, SpriteEffects.None, 1f);
                    i++;
                }
            }
            Game.spriteBatch.End();
        }
    }
}
