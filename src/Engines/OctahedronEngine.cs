/*
 * Spawns octahedron enemies from creation messages and moves them each frame. Each new enemy gets
 * an animated sprite just above the screen and a random speed. Every existing one then drifts
 * downward at that speed while wobbling along sine and cosine curves.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Encompass;

using Shmup.Messages;
using Shmup.Components;

using Numerics = System.Numerics;

namespace Shmup.Engines
{
    [Reads(
        typeof(OctahedronComponent),
        typeof(TransformComponent)
        )]
    [Writes(typeof(OctahedronComponent))]
    [Receives(typeof(CreateOctahedronMessage))]
    [Sends(
        typeof(UpdatePositionMessage),
        typeof(CreateSpriteMessage),
        typeof(CreateBulletMessage)
        )]
    public class OctahedronEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach(CreateOctahedronMessage c in ReadMessages<CreateOctahedronMessage>())
            {
                //for sprite
                var (texture, frameCount, frametime) = Game.GetSprite("enemy-d8");
                // This is one animation frame's width. Spawn x keeps four frame widths clear of
                // each side edge, and y of minus twice the texture height starts the enemy above
                // the top.
                int width = (int)(texture.Width / (float)frameCount);
                CreateSpriteMessage s = new CreateSpriteMessage
                {
                    color = Color.White,
                    entity = c.entity,
                    texture = texture,
                    position = new Position2D(RNG.GetInt(width * 4, Game.renderTarget.Width - width * 4), -texture.Height * 2),
                    scale = Numerics.Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frameCount,
                    frameTime = frametime,
                    render = true
                };
                SendMessage(s);
                OctahedronComponent octahedron = new OctahedronComponent();
                octahedron.speed = RNG.GetFloat(50, 100);
                SetComponent(c.entity, octahedron);
            }

            foreach((OctahedronComponent octahedron, Entity id) in ReadComponentsIncludingEntity<OctahedronComponent>())
            {
                // The 1/ID and 3/ID terms give each entity its own phase, so enemies do not wobble
                // in unison.
                float yMovement = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * octahedron.speed * (float)dt + 1f / id.ID);
                float xMovement = MathF.Cos((float)Game.gameTime.TotalGameTime.TotalSeconds * octahedron.speed * (float)dt + 1f / (id.ID / 3f));

                UpdatePositionMessage movement = new UpdatePositionMessage();
                movement.entity = id;
                // The extra UnitY adds steady downward drift: with speed 80 and dt 0.016 that is
                // 1.28 pixels per frame, plus up to ±1.28 from each wobble term.
                movement.deltaPosition = (Numerics.Vector2.UnitY * yMovement + Numerics.Vector2.UnitX * xMovement + Numerics.Vector2.UnitY) * octahedron.speed * (float)dt;
                SendMessage(movement);
            }
        }
    }
}
