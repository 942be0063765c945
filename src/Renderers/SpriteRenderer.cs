/*
 * Draws every rendered sprite that has a transform in a single sprite batch. For each one it picks
 * the current frame out of a horizontal strip texture and places it by the entity's transform.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Components;
using MoonTools.Core.Structs;
using System.Linq;

namespace Shmup.Renderers
{
    public class SpriteRenderer : GeneralRenderer
    {
        public override void Render()
        {
            Game.spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            // Sorting by ascending layer draws higher layers later, so they appear on top. OrderBy
            // is stable, so sprites on the same layer keep their read order.
            foreach (var (sprite, entity) in ReadComponentsIncludingEntity<SpriteComponent>().OrderBy(o => o.Item1.layer))
            {
                if (!sprite.render || !HasComponent<TransformComponent>(entity))
                    continue;

                var transform = GetComponent<TransformComponent>(entity);

                int frameWidth = (int)(sprite.texture.Width / (float)sprite.frames);

                // An origin at the frame's centre makes the transform position the sprite's centre
                // and the pivot for rotation. Scale comes from the transform, not from the sprite.
                Game.spriteBatch.Draw(
                        sprite.texture,
                        position: new Vector2(transform.transform.Position.X, transform.transform.Position.Y), 
                        color: sprite.color,
                        scale: new Vector2(transform.transform.Scale.X, transform.transform.Scale.Y),
                        rotation: transform.transform.Rotation,
                        origin: new Vector2(frameWidth/2f, sprite.texture.Height/2f),
                        sourceRectangle: new Rectangle(frameWidth * sprite.frame, 0, frameWidth, sprite.texture.Height)
                );
            }
            Game.spriteBatch.End();
        }
    }
}
