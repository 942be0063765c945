/*
 * Drives a single triangle enemy. A CreateTriangleMessage spawns its sprite centred horizontally
 * just above the screen and tags the entity. Each later update takes one triangle entity and moves
 * it down at 150 units per second until it reaches a quarter of the render height. After that,
 * while a player exists, it fires one of four random bullet patterns whenever its timer reaches a
 * randomly chosen interval. The fire timing is kept in engine fields rather than per entity. The
 * movement message is sent every update, with a zero delta once the triangle has finished
 * descending.
 */
using Encompass;
using System;
using Shmup.Components;
using Shmup.Messages;
using MoonTools.Core.Structs;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Engines
{
    [Receives(typeof(CreateTriangleMessage))]
    [Sends(typeof(UpdatePositionMessage))]
    [Sends(typeof(CreateSpriteMessage))]
    [Sends(typeof(CreateBulletMessage))]
    [Reads(typeof(TriangleComponent))]
    [Reads(typeof(TransformComponent))]
    [Reads(typeof(PlayerComponent))]
    [Writes(typeof(TriangleComponent))]
    public class TriangleEngine : Engine
    {
        /// <summary>
        /// Bounds for the random interval chosen after each volley.
        /// </summary>
        private float minFireTime = 0.5f;
        private float maxFireTime = 1.5f;

        /// <summary>
        /// The current interval and the elapsed time. Because the timer starts at 5, above the
        /// interval of 2, the first volley comes as soon as the triangle has finished descending.
        /// </summary>
        private float fireTime = 2;
        private float fireTimer = 5;

        /// <summary>
        /// Radius range for pattern 0's three bullets placed around the triangle.
        /// </summary>
        private int minSize = 8;
        private int maxSize = 32;

        /// <summary>
        /// Bullet count range for pattern 1's radial burst.
        /// </summary>
        private int minSunBullets = 8;
        private int maxSunBullets = 24;

        /// <summary>
        /// Ring radius range for pattern 2; the bullet count is derived from the radius.
        /// </summary>
        private int minRadius = 8;
        private int maxRadius = 32;

        /// <summary>
        /// Fan size range for pattern 3, drawn with GetIntInclusive.
        /// </summary>
        private int minSeraphBullets = 3;
        private int maxSeraphBullets = 5;

        public override void Update(double dt)
        {
            // ReadMessage takes a single create message per update.
            if (SomeMessage<CreateTriangleMessage>())
            {
                var createTriangleMessage = ReadMessage<CreateTriangleMessage>();

                var (sprite, frames, frameTime) = Game.GetSprite("triangle");

                // Centred in x. A y of minus the sprite height starts the sprite fully above the
                // top edge.
                var createSpriteMessage = new CreateSpriteMessage
                {
                    color = Microsoft.Xna.Framework.Color.White,
                    entity = createTriangleMessage.entity,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    layer = 1,
                    position = new Position2D(Game.renderTarget.Width / 2, -sprite.Height),
                    render = true,
                    scale = System.Numerics.Vector2.One,
                    texture = sprite
                };

                SendMessage(createSpriteMessage);

                // This tag is how later updates find the triangle entity.
                SetComponent(createTriangleMessage.entity, new TriangleComponent());
            }

            // With no triangle, there is nothing to move or fire.
            if (!SomeComponent<TriangleComponent>())
            {
                return;
            }

            // Only one triangle entity is handled; ReadComponentIncludingEntity returns a single
            // one.
            var (_, entity) = ReadComponentIncludingEntity<TriangleComponent>();
            var eTransform = GetComponent<TransformComponent>(entity);

            // Starts as a zero delta and is sent at the end of every update, whether or not the
            // triangle moves.
            var updatePositionMessage = new UpdatePositionMessage()
            {
                entity = entity,
                deltaPosition = System.Numerics.Vector2.Zero
            };

            // The timer keeps advancing during the descent, so a volley can fire on the first
            // frame after the triangle stops.
            fireTimer += (float)dt;

            // The triangle descends until y reaches a quarter of the render height (for example
            // 180 / 4 = 45). No firing happens on those frames.
            if (eTransform.transform.Position.Y < Game.renderTarget.Height / 4f)
            {
                // 150 units per unit of dt, pointing down the screen.
                updatePositionMessage.deltaPosition = System.Numerics.Vector2.UnitY * 150 * (float)dt;
            }
            // It fires only while a player exists, as Death does.
            else if (fireTimer >= fireTime && SomeComponent<PlayerComponent>())
            {
                // The first player found is the target.
                var (_, playerEntity) = ReadComponentIncludingEntity<PlayerComponent>();
                var pTransform = GetComponent<TransformComponent>(playerEntity);

                // Chooses the next interval between 0.5 and 1.5 and restarts the timer before
                // firing.
                fireTime = RNG.GetFloat(minFireTime, maxFireTime);
                fireTimer = 0f;

                var (bulletSprite, frames, frameTime) = Game.GetSprite("enemy-bullet");

                // The switch handles values 0 to 3.
                var pattern = RNG.GetInt(0, 4);

                switch (pattern)
                {
                    case 0:
                        // Pattern 0 places three bullets on a circle of radius size around the
                        // triangle, at a random rotation. All three fly in the same direction,
                        // toward where the player is now.
                        var delta = pTransform.transform.Position - eTransform.transform.Position;

                        var size = RNG.GetInt(minSize, maxSize);
                        var angleOffset = RNG.GetFloat(0, MathF.PI * 2);
                        // Steps of a third of a turn.
                        var angleStep = MathF.PI * 2 / 3;
                        for (var a = 0.0f; a < MathF.PI * 2; a += angleStep)
                        {
                            var posX = size * MathF.Cos(angleOffset + a);
                            var posY = size * MathF.Sin(angleOffset + a);

                            var createBulletMessage = new CreateBulletMessage()
                            {
                                owner = entity,
                                damages = Damages.Player,
                                direction = System.Numerics.Vector2.Normalize(delta),
                                position = eTransform.transform.Position + new Position2D(posX, posY),
                                speed = 150,
                                sprite = bulletSprite,
                                frames = frames,
                                frameTime = frameTime
                            };

                            SendMessage(createBulletMessage);
                        }
                        break;
                    case 1:
                        // Pattern 1 spreads num bullets evenly around a full circle from the
                        // triangle's centre, rotated by a random offset, each flying outward. For
                        // example, num = 8 gives an offset of pi/4, one bullet every 45 degrees.
                        var num = RNG.GetInt(minSunBullets, maxSunBullets);
                        var offset = MathF.PI * 2 / num;
                        var starOffset = RNG.GetFloat(0, MathF.PI * 2);
                        for (var angle = 0.0f; angle < MathF.PI * 2; angle += offset)
                        {
                            var x = MathF.Cos(angle + starOffset);
                            var y = MathF.Sin(angle + starOffset);
                            // Builds the vector (cos, sin) for this angle, with the random offset
                            // applied.
                            var d = System.Numerics.Vector2.UnitY * y + System.Numerics.Vector2.UnitX * x;

                            var createBulletMessage = new CreateBulletMessage()
                            {
                                owner = entity,
                                damages = Damages.Player,
                                direction = System.Numerics.Vector2.Normalize(d),
                                position = eTransform.transform.Position,
                                speed = 100,
                                sprite = bulletSprite,
                                frames = frames,
                                frameTime = frameTime
                            };

                            SendMessage(createBulletMessage);
                        }
                        break;
                    case 2:
                        // Pattern 2 places a ring of bullets of random radius around the triangle,
                        // all aimed at the player's current position.
                        var dir = pTransform.transform.Position - eTransform.transform.Position;

                        var radius = RNG.GetInt(minRadius, maxRadius);

                        // radius / 2 is integer division before the float divide. Radius 8 gives 4
                        // bullets a quarter turn apart, and radius 31 gives 15 bullets.
                        var angleInc = MathF.PI * 2 / ((radius / 2));
                        for (var angle = 0.0f; angle < MathF.PI * 2; angle += angleInc)
                        {
                            var x = (radius * MathF.Cos(angle));
                            var y = (radius * MathF.Sin(angle));

                            var createBulletMessage = new CreateBulletMessage()
                            {
                                owner = entity,
                                damages = Damages.Player,
                                direction = System.Numerics.Vector2.Normalize(dir),
                                position = eTransform.transform.Position + new Position2D(x, y),
                                speed = 150,
                                sprite = bulletSprite,
                                frames = frames,
                                frameTime = frameTime
                            };

                            SendMessage(createBulletMessage);
                        }
                        break;
                    case 3:
                        // Pattern 3 fires a fan from the triangle's centre. The base direction
                        // points down with a random sideways tilt between -3 and 3, and each
                        // further bullet is tilted alternately to either side.
                        var direction = System.Numerics.Vector2.UnitY + System.Numerics.Vector2.UnitX * RNG.GetFloat(-3, 3);
                        var bullets = RNG.GetIntInclusive(minSeraphBullets, maxSeraphBullets);

                        for (int i = 0; i < bullets; ++i)
                        {
                            // Vector2 is a struct, so each bullet adds its offset to its own copy
                            // of the base direction.
                            var dirCopy = direction;

                            // For an even count, bullet i adds i / bullets to X, positive for odd
                            // i and negative for even i. With 4 bullets the offsets are 0, +0.25,
                            // -0.5 and +0.75.
                            if (bullets % 2 == 0)
                            {
                                dirCopy.X += i > 0 ? (i / (float)bullets) * (i % 2 == 0 ? -1 : 1) : 0;
                            }
                            else
                            {
                                // For an odd count, even i uses i - 1, so each pair has the same
                                // size and mirrors the other. With 5 bullets the offsets are 0,
                                // +0.2, -0.2, +0.6 and -0.6.
                                dirCopy.X += i > 0 ? ((i % 2 == 0 ? i - 1 : i) / (float)bullets) * (i % 2 == 0 ? -1 : 1) : 0;
                            }

                            var createBulletMessage = new CreateBulletMessage()
                            {
                                owner = entity,
                                damages = Damages.Player,
                                direction = System.Numerics.Vector2.Normalize(dirCopy),
                                position = eTransform.transform.Position,
                                speed = 100,
                                sprite = bulletSprite,
                                frames = frames,
                                frameTime = frameTime
                            };

                            SendMessage(createBulletMessage);
                        }

                        break;
                }
            }

            // Sent every update, even when the delta is zero.
            SendMessage(updatePositionMessage);
        }
    }
}
