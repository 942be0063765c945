/*
 * Spawns and drives ouroboros enemies. Each CreateOuroborosMessage gets an animated sprite above
 * the screen and a component with random values. Every frame each enemy sways sideways and
 * descends until it reaches its stopY. While a player exists, it also fires a ring of bullets at
 * the player whenever its timer passes fireDelay.
 */
using System;
using Encompass;
using MoonTools.Core.Structs;
using Microsoft.Xna.Framework;
using Shmup.Messages;
using Shmup.Components;
using Vector2 = System.Numerics.Vector2;

namespace Shmup.Engines
{
    [Reads(typeof(OuroborosComponent), typeof(TransformComponent),
    typeof(PlayerComponent))]
    [Writes(typeof(OuroborosComponent))]
    [Receives(typeof(CreateOuroborosMessage))]
    [Sends(typeof(UpdatePositionMessage), typeof(CreateSpriteMessage),
    typeof(CreateBulletMessage))]
    public class OuroborosEngine : Engine
    {
        /// <summary>
        /// Range for the random ring radius in pixels; it also sets the bullet count, about
        /// radius/2 per volley.
        /// </summary>
        int minRadius = 8;
        int maxRadius = 24;
        public override void Update(double dt)
        {
            foreach (var message in ReadMessages<CreateOuroborosMessage>())
            {
                var sprite = Game.GetSprite("ouroboros");
                var frameWidth = (int)(sprite.sheet.Width / (float)sprite.frames);
                // Spawn x stays four frame widths from each side, and y is two sheet heights above
                // the top, so the enemy enters from off-screen.
                SendMessage(new CreateSpriteMessage(message.entity,
                    sprite.sheet,
                    new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - (frameWidth * 4)),
                        -sprite.sheet.Height * 2),
                    Color.White, 1, frames: sprite.frames, frameTime: sprite.frameTime));
                SetComponent(message.entity, new OuroborosComponent(RNG.GetFloat(75, 200), (int)RNG.GetFloat(Game.renderTarget.Height / 11f, Game.renderTarget.Height / 3f), RNG.GetFloat(1, 2.5f), 0f));
            }

            foreach (var (ouroboros, entity) in ReadComponentsIncludingEntity<OuroborosComponent>())
            {
                var newOuroboros = ouroboros;
                newOuroboros.timer += (float)dt;
                // Sideways sway from a sine of game time; the 1/entity.ID term shifts the phase
                // per entity.
                var oscillation = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * ouroboros.speed * (float)dt + 1f / entity.ID);
                var vec = Vector2.UnitX * oscillation;
                var transform = GetComponent<TransformComponent>(entity);
                // Downward motion is added only while the enemy is above stopY; both parts of the
                // vector are scaled by speed*dt.
                if (transform.transform.Position.Y < ouroboros.stopY)
                {
                    vec += Vector2.UnitY;
                }
                SendMessage(new UpdatePositionMessage(entity, vec * ouroboros.speed * (float)dt));

                var (bulletTexture, bulletFrames, bulletFrameTime) = Game.GetSprite("enemy-bullet");
                if (SomeComponent<PlayerComponent>())
                {
                    if (newOuroboros.timer >= newOuroboros.fireDelay)
                    {
                        newOuroboros.timer = 0;
                        var (_, playerEntity) = ReadComponentIncludingEntity<PlayerComponent>();
                        var playerTransform = GetComponent<TransformComponent>(playerEntity);
                        var vector = playerTransform.transform.Position - transform.transform.Position;

                        var radius = RNG.GetInt(minRadius, maxRadius);
                        // Integer halving sets the step: radius 8 gives 2π/4, so four bullets 90°
                        // apart. Every bullet shares the same direction toward the player and is
                        // only offset around the enemy, so the ring travels as one.
                        var angleInc = MathHelper.TwoPi / (radius / 2);

                        for (var angle = 0f; angle < MathHelper.TwoPi; angle += angleInc)
                        {
                            var x = radius * MathF.Cos(angle);
                            var y = radius * MathF.Sin(angle);
                            SendMessage(new CreateBulletMessage(entity, Damages.Player,
                                Vector2.Normalize(vector), transform.transform.Position + new Position2D(
                                    x, y), 150, bulletTexture, frames: bulletFrames, frameTime: bulletFrameTime));
                        }
                    }
                    // The timer is stored only while a player exists, so with no player it does
                    // not accumulate.
                    SetComponent(entity, newOuroboros);
                }
            }
        }
    }
}
