/*
 * Runs a single boss enemy. It enters from above the top centre, descends at 150 per second until
 * a quarter of the way down, then sways around the centre line and fires spread volleys at the
 * player. Volley timing is kept in the engine's own fields, and only the first SeraphComponent
 * found is driven. Movement goes out as an UpdatePositionMessage each frame.
 */
using System.Numerics;
using Encompass;
using Shmup.Messages;
using Shmup.Components;
using System;

namespace Shmup.Engines
{
    [Reads(
        typeof(SeraphComponent),
        typeof(TransformComponent))]
    [Writes(
        typeof(SeraphComponent))]
    [Receives(
        typeof(CreateSeraphMessage))]
    [Sends(
        typeof(CreateSpriteMessage),
        typeof(UpdatePositionMessage),
        typeof(CreateBulletMessage))]
    public class SeraphEngine : Engine
    {
        /// <summary>
        /// Seconds between volleys once the boss is in position.
        /// </summary>
        float fireTime = 0.3f;
        /// <summary>
        /// Starts well above fireTime, and it counts during the descent too, so the first volley
        /// fires as soon as the boss arrives.
        /// </summary>
        float fireTimer = 3;
        int minBullets = 3;
        int maxBullets = 5;
        public override void Update(double dt)
        {
            if (SomeMessage<CreateSeraphMessage>())
            {
                // Only one create request is handled per frame. The entity comes from the message
                // instead of being created here.
                var msg = ReadMessage<CreateSeraphMessage>();
                var (tex, frames, frameTime) = Game.GetSprite("seraph");
                SendMessage(new CreateSpriteMessage(
                    msg.entity,
                    new MoonTools.Core.Structs.Position2D(
                        Game.renderTarget.Width / 2,
                        -tex.Height
                    ),
                    tex, Vector2.One,
                    frame: 0,
                    frames: frames,
                    frameTime: frameTime,
                    layer: 1));
                SetComponent(msg.entity, new SeraphComponent());
            }

            if (!SomeComponent<SeraphComponent>()) return;

            var (_, entity) = ReadComponentIncludingEntity<SeraphComponent>();
            var transform = GetComponent<TransformComponent>(entity);


            UpdatePositionMessage update;
            update.entity = entity;
            update.deltaPosition = Vector2.Zero;

            fireTimer += (float)dt;

            // Above the quarter-height line the boss only descends and does not fire.
            if (transform.transform.Position.Y < Game.renderTarget.Height / 4f)
            {
                update.deltaPosition = Vector2.UnitY * 150 * (float)dt;
            }
            else
            {
                // The target keeps the boss's own y, so the boss only steers sideways toward a
                // point that swings up to 100 either side of centre.
                var target = new MoonTools.Core.Structs.Position2D(Game.renderTarget.Width / 2 + MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 100 * (float)dt) * 100, transform.transform.Position.Y);
                update.deltaPosition = Vector2.Normalize(target - transform.transform.Position) * 50 * (float)dt;

                //bullets
                if (fireTimer >= fireTime)
                {
                    fireTimer = 0;
                    var (tex, frames, frameTime) = Game.GetSprite("enemy-bullet");
                    // The volley size is drawn with RNG.GetIntInclusive from minBullets to maxBullets.
                    var bullets = RNG.GetIntInclusive(minBullets, maxBullets);
                    // The whole volley is aimed down with a random sideways slant of between -3
                    // and 3, and individual shots spread around that.
                    var dir = Vector2.UnitY + Vector2.UnitX * RNG.GetFloat(-3, 3);

                    for (var j = 0; j < bullets; j++)
                    {
                        var bulletDirection = dir;
                        if (bullets % 2 == 0)
                        {
                            // Shot 0 follows dir exactly. Later shots alternate right for odd j
                            // and left for even j. With 3 bullets, j=1 adds 1/3 and j=2 adds -1/3.
                            // With 4 bullets, j=1 adds 0.25, j=2 adds -0.5 and j=3 adds 0.75.
                            bulletDirection.X += j > 0 ? ((float)j / bullets) * (j % 2 == 0 ? -1 : 1) : 0;
                        }
                        else
                        {
                            bulletDirection.X += j > 0 ? ((float)(j % 2 == 0 ? j - 1 : j) / bullets) * (j % 2 == 0 ? -1 : 1) : 0;
                        }
                        SendMessage(new CreateBulletMessage
                        {
                            owner = entity,
                            damages = Damages.Player,
                            direction = Vector2.Normalize(bulletDirection),
                            position = transform.transform.Position,
                            speed = 100,
                            sprite = tex,
                            frames = frames,
                            frameTime = frameTime
                        }
                        );
                    }
                }
            }

            // Sent every frame, even when the delta is zero.
            SendMessage(update);
        }
    }
}
