/*
 * Engines that each own one kind of game entity or service. The enemy engines turn a create
 * message into a CreateSpriteMessage plus their own marker or state component, then each frame
 * move their entities with UpdatePositionMessage and fire with CreateBulletMessage or
 * UpdateBulletMessage. SpriteEngine turns each CreateSpriteMessage into a SpriteComponent, a
 * transform message and a collision shape, and steps multi-frame animations; the enemy engines
 * later read the resulting TransformComponent. SoundEngine plays named effects at the volume held
 * in OptionsComponent, and TextEngine creates and edits text components. ShrimpEngine and
 * SunEngine keep their firing state in engine fields rather than on the entity.
 */
using Encompass;
using MoonTools.Core.Structs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Numerics;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Shmup.Messages;
using Shmup.Components;
using MoonTools.Core.Bonk;
using Vector2 = System.Numerics.Vector2;
using Rectangle = MoonTools.Core.Bonk.Rectangle;

namespace Shmup.Engines
{
    /// <summary>
    /// Drives a single shrimp entity. It descends to a quarter of the screen height, then bobs
    /// vertically while cycling through two phases: gathering bullets toward itself, then
    /// scattering them downward.
    /// </summary>
    [Reads(new [] { typeof(ShrimpComponent), typeof(TransformComponent), typeof(BulletComponent) })]
    [Writes(new[] { typeof(ShrimpComponent) })]
    [Receives(new[] { typeof(CreateShrimpMessage) })]
    [Sends(new[] { typeof(CreateSpriteMessage), typeof(UpdatePositionMessage), typeof(CreateBulletMessage), typeof(UpdateBulletMessage) })]
    public class ShrimpEngine : Engine
    {
        // Bounds in seconds for the random delay between bullet spawns in the gathering phase.
        private float minFireTime = .1f;
        private float maxFireTime = .66f;
        // Starts at 2 while fireTimer starts at 5, so the first bullet spawns as soon as the
        // shrimp is in position.
        private float fireTime = 2;
        private float fireTimer = 5;
        // Range for the number of bullets gathered per cycle; this.bullets is redrawn from it each
        // time a cycle finishes.
        private int minBullets = 16;
        private int maxBullets = 32;

        // Target count for the current cycle. It is shadowed by the local bullets query inside
        // Update, so this.bullets is needed there.
        private int bullets = 16;
        // Bullets spawned so far in this cycle; gathering stops once this reaches this.bullets.
        private int spawnedBullets = 0;

        private float minSpawnRadius = 150;
        private float maxSpawnRadius = 200;

        // Set while scattered bullets still exist, so the scatter branch keeps running on later
        // frames until none are owned by the shrimp.
        private bool shoot = false;

        public override void Update(double dt)
        {
            // Only one CreateShrimpMessage is consumed per frame.
            if (SomeMessage<CreateShrimpMessage>()) {
                var message = ReadMessage<CreateShrimpMessage>();

                var (sprite, frames, frameTime) = Game.GetSprite("shrimp");

                // Spawns centred horizontally and one sprite height above the top edge, so the
                // shrimp enters from off screen.
                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = message.entity,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    layer = 1,
                    position = new Position2D(Game.renderTarget.Width / 2, -sprite.Height),
                    render = true,
                    scale = Vector2.One,
                    texture = sprite
                });

                SetComponent<ShrimpComponent>(message.entity, default);
            }

            // Every later step needs a live shrimp; without one the engine does nothing further
            // this frame.
            if (!SomeComponent<ShrimpComponent>()) return;

            // Reads a single ShrimpComponent, so only one shrimp is controlled even if several
            // exist.
            var (_, entity) = ReadComponentIncludingEntity<ShrimpComponent>();
            var transform = GetComponent<TransformComponent>(entity);

            var positionM = new UpdatePositionMessage()
            {
                entity = entity,
                deltaPosition = Vector2.Zero
            };
            
            // The timer keeps running during the descent, so time spent entering counts toward the
            // first shot.
            fireTimer += (float)dt;
            
            // Above a quarter of the screen height the shrimp just moves down at 150 units per
            // second and does not fire.
            if (transform.transform.Position.Y < Game.renderTarget.Height / 4f)
            {
                positionM.deltaPosition = Vector2.UnitY * 150 * (float)dt;
            }
            else
            {
                // Per-entity phase 1 / entity.ID offsets the bob so different entities are out of
                // step.
                positionM.deltaPosition = Vector2.UnitY * MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 200 * (float)dt + 1f / entity.ID);
                // Lazy query of all bullets owned by this shrimp; it is re-evaluated each time it
                // is enumerated below.
                var bullets = ReadComponentsIncludingEntity<BulletComponent>().Where(b => b.Item1.owner == entity);

                // Gathering phase: spawn one bullet per elapsed fireTime until this cycle's count
                // is reached.
                if (fireTimer >= fireTime && spawnedBullets < this.bullets)
                {
                    fireTimer = 0;
                    // Each spawn draws a new delay between 0.1 and 0.66 seconds.
                    fireTime = RNG.GetFloat(minFireTime, maxFireTime);

                    var (sprite, frames, frameTime) = Game.GetSprite("enemy-bullet");

                    // The bullet appears at a random point in the top third of the screen and
                    // heads straight at the shrimp.
                    var position = new Position2D(RNG.GetFloat(0, Game.renderTarget.Width), RNG.GetFloat(0, Game.renderTarget.Height / 3f));

                    SendMessage(new CreateBulletMessage()
                    {
                        owner = entity,
                        damages = Damages.Player,
                        position = position,
                        direction = Vector2.Normalize(transform.transform.Position - position),
                        speed = 100,
                        sprite = sprite,
                        frames = frames,
                        frameTime = frameTime
                    });

                    spawnedBullets++;
                }
                else if (spawnedBullets >= this.bullets && bullets.All(b => Vector2.Distance(GetComponent<TransformComponent>(b.Item2).transform.Position.ToVector2(), transform.transform.Position.ToVector2()) < 2) || shoot)
                {
                    foreach (var simpleBullet in bullets)
                    {
                        var simpleBulletEntity = simpleBullet.Item2;

                        // Sends each gathered bullet downward at speed 300 with a random
                        // horizontal component between -1.33 and 1.33.
                        SendMessage(new UpdateBulletMessage()
                        {
                            entity = simpleBulletEntity,
                            newSpeed = 300,
                            newDirection = Vector2.UnitY + Vector2.UnitX * RNG.GetFloat(-1.33f, 1.33f)
                        });
                    }

                    // Once no owned bullets remain, the cycle resets: spawn count back to 0 and a
                    // new target between minBullets and maxBullets.
                    if (bullets.Count() <= 0)
                    {
                        spawnedBullets = 0;
                        this.bullets = RNG.GetInt(minBullets, maxBullets);
                        shoot = false;
                    }
                    else shoot = true;
                }
                else
                {
                    // Between spawns, every owned bullet is re-aimed at the shrimp's current
                    // position at speed 100, pulling them in toward it.
                    foreach (var simpleBullet in bullets)
                    {
                        var simpleBulletEntity = simpleBullet.Item2;
                        var simpleBulletTransform = GetComponent<TransformComponent>(simpleBulletEntity);

                        SendMessage(new UpdateBulletMessage()
                        {
                            entity = simpleBulletEntity,
                            newSpeed = 100,
                            newDirection = Vector2.Normalize(transform.transform.Position - simpleBulletTransform.transform.Position)
                        });
                    }
                }
            }

            // Sent every frame, including the bobbing case where the delta is the sine value.
            SendMessage(positionM);
        }
    }

    /// <summary>
    /// Spawns sock enemies from CreateSockMessage with a sprite and an empty SockComponent.
    /// </summary>
    [Reads(new [] { typeof(SockComponent), typeof(TransformComponent) })]
    [Writes(new [] { typeof(SockComponent) })]
    [Receives(new[] { typeof(CreateSockMessage) })]
    [Sends(new[] { typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage) })]
    public class SockEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var m in ReadMessages<CreateSockMessage>())
            {
                var (sprite, frames, frameTime) = Game.GetSprite("sock");
                // Width of one animation frame: the texture is a horizontal strip of frames. For
                // example, a 128-wide texture with 4 frames gives 32.
                var frameWidth = (int)(sprite.Width / (float)frames);

                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = m.entity,
                    texture = sprite,
                    position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - frameWidth * 4),  -sprite.Height * 2),
                    scale = Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    render = true
                });

                SetComponent<SockComponent>(m.entity, default);
            }
            
            foreach (var (sock, entity) in ReadComponentsIncludingEntity<SockComponent>())
            {
            }
        }
    }

    /// <summary>
    /// Plays each requested sound effect once at the configured effects volume.
    /// </summary>
    [Reads(new [] { typeof(OptionsComponent) })]
    [Receives(new[] { typeof(PlaySoundMessage) })]
    public class SoundEngine : Engine
    {
        public override void Update(double dt)
        {
            // Reads a single OptionsComponent, so one must exist whenever this engine runs.
            var options = ReadComponent<OptionsComponent>();

            foreach (var message in ReadMessages<PlaySoundMessage>())
            {
                var sound = Game.GetSound(message.name);

                if (sound != null)
                {
                    // sfxVolume is divided by 10, so a setting of 7 gives a volume of 0.7.
                    sound.Volume = options.sfxVolume / 10f;
                    sound.IsLooped = false;
                    // Stopping first makes a sound that is already playing restart from the
                    // beginning instead of being ignored.
                    sound.Stop();
                    sound.Play();
                }
            }
        }
    }

    /// <summary>
    /// Builds sprites, their transforms and collision shapes, applies sprite updates and advances
    /// frame animations.
    /// </summary>
    [Reads(new [] { typeof(SpriteComponent) })]
    [Writes(new [] { typeof(SpriteComponent) })]
    [Receives(new[] { typeof(CreateSpriteMessage), typeof(UpdateSpriteMessage) })]
    [Sends(new[] { typeof(CreateTransformMessage), typeof(CreateShapeMessage) })]
    public class SpriteEngine : Engine
    {
        // Countdown per animated entity until its next frame; only entities with more than one
        // frame get an entry.
        Dictionary<Entity, float> timers = new Dictionary<Entity, float>();

        public override void Update(double dt)
        {
            foreach (var message in ReadMessages<CreateSpriteMessage>())
            {
                var component = new SpriteComponent(message.texture, message.frame, message.frames, message.frameTime, message.color, message.layer, message.render);
                // SetComponent replaces any existing sprite on the entity.
                SetComponent(message.entity, component);

                SendMessage(new CreateTransformMessage()
                {
                    entity = message.entity,
                    transform = new Transform2D(message.position, 0, message.scale)
                });
                
                // Collision box uses a single frame's size, not the whole strip.
                var frameWidth = (int)(message.texture.Width / (float)message.frames);
                var frameHeight = message.texture.Height;
                SendMessage(new CreateShapeMessage()
                {
                    entity = message.entity,
                    colliding = true,
                    shape = new Rectangle(-frameWidth / 2, -frameHeight / 2, frameWidth / 2, frameHeight / 2)
                });
            }

            var updates = ReadMessages<UpdateSpriteMessage>();
            var changed = new Dictionary<Entity, SpriteComponent>();
            foreach (var message in updates)
            {
                var component = new SpriteComponent(message.texture, message.frame, message.frames, message.frameTime, message.color, message.layer, message.render);

                // If several updates target one entity in a frame, only the first is kept.
                if (!changed.ContainsKey(message.entity))
                    changed.Add(message.entity, component);
            }

            // Animation pass. A newly seen multi-frame sprite just gets a timer this frame; frames
            // advance on later frames.
            foreach (var (sprite, entity) in ReadComponentsIncludingEntity<SpriteComponent>())
            {
                if (timers.ContainsKey(entity))
                {
                    // A sprite reduced to one frame stops animating and loses its timer.
                    if (sprite.frames <= 1) timers.Remove(entity);
                    else
                    {
                        timers[entity] -= (float)dt;
                        if (timers[entity] <= 0)
                        {
                            // The timer is reset to frameTime, not topped up, so any overshoot
                            // below zero is dropped.
                            timers[entity] = sprite.frameTime;
                            // If an update is pending, the frame step is applied to the updated
                            // sprite so the final write below does not overwrite it.
                            if (changed.ContainsKey(entity))
                            {
                                var toChange = changed[entity];
                                // Wraps around: with 4 frames, frame 3 advances to (3 + 1) % 4 =
                                // 0.
                                changed[entity] = new SpriteComponent(toChange.texture, (toChange.frame + 1) % toChange.frames, toChange.frames, toChange.frameTime, toChange.color, toChange.layer, toChange.render);
                            }
                            else
                            {
                                var added = new SpriteComponent(sprite.texture, (sprite.frame + 1) % sprite.frames, sprite.frames, sprite.frameTime, sprite.color, sprite.layer, sprite.render);
                                SetComponent<SpriteComponent>(entity, added);
                            }
                        }
                    }
                }
                else if (sprite.frames > 1) timers.Add(entity, sprite.frameTime);
            }

            // Pending updates are written last, after the animation pass has folded frame steps
            // into them.
            foreach (var pair in changed)
                SetComponent<SpriteComponent>(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Spawns star enemies that drift down with a side-to-side wobble and fire periodic rings of
    /// bullets.
    /// </summary>
    [Reads(new [] { typeof(StarComponent), typeof(TransformComponent) })]
    [Writes(new [] { typeof(StarComponent) })]
    [Receives(new[] { typeof(CreateStarMessage) })]
    [Sends(new[] { typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage) })]
    public class StarEngine : Engine
    {
        private int minBullets = 6;
        private int maxBullets = 10;

        public override void Update(double dt)
        {
            foreach (var m in ReadMessages<CreateStarMessage>())
            {
                var (sprite, frames, frameTime) = Game.GetSprite("star");
                var frameWidth = (int)(sprite.Width / (float)frames);

                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = m.entity,
                    texture = sprite,
                    position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - frameWidth * 4), -sprite.Height * 2),
                    scale = Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    render = true
                });

                // Each star gets random values from 50 to 150 and from 2 to 6; the loop below
                // reads these as speed and fireDelay.
                SetComponent(m.entity, new StarComponent(RNG.GetFloat(50, 150), RNG.GetFloat(2, 6)));
            }
            
            foreach (var (star, entity) in ReadComponentsIncludingEntity<StarComponent>())
            {
                var transform = GetComponent<TransformComponent>(entity);

                // Phase 1 / entity.ID keeps stars with different IDs out of step.
                var sin = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * star.speed * (float)dt + 1f / entity.ID);

                // Working copy; the updated timer is written back with SetComponent at the end of
                // the loop body.
                var newStar = star;
                newStar.timer += (float)dt;

                SendMessage(new UpdatePositionMessage()
                {
                    entity = entity,
                    deltaPosition = ((Vector2.UnitY + Vector2.UnitX * sin) * star.speed * (float)dt)
                });

                // Compares the timer from before this frame's increment, since star still holds
                // the old value.
                if (star.timer >= star.fireDelay)
                {
                    newStar.timer = 0;
                    var (sprite, frames, frameTime) = Game.GetSprite("enemy-bullet");

                    // Ring size is random per burst, between minBullets and maxBullets.
                    var amount = RNG.GetInt(minBullets, maxBullets);

                    // Angular step between bullets: with amount 8 this is π/4, so the bullets are
                    // 45 degrees apart.
                    var angle = (MathF.PI * 2) / amount;
                    // Random rotation of the whole ring so consecutive bursts do not line up.
                    var offset = RNG.GetFloat(0, MathF.PI * 2);

                    // Steps i from 0 up to 2π by angle, giving one bullet per step.
                    for (var i = 0f; i < MathF.PI * 2; i += angle)
                    {
                        var x = MathF.Cos(i + offset);
                        var y = MathF.Sin(i + offset);

                        var pos = Vector2.UnitY * y + Vector2.UnitX * x;

                        SendMessage(new CreateBulletMessage()
                        {
                            owner = entity,
                            damages = Damages.Player,
                            direction = Vector2.Normalize(pos),
                            position = transform.transform.Position,
                            speed = 100,
                            sprite = sprite,
                            frames = frames,
                            frameTime = frameTime
                        });
                    }
                }

                SetComponent(entity, newStar);
            }
        }
    }


    /// <summary>
    /// Drives a single sun entity that descends to a quarter of the screen height and then stays
    /// put, firing rings of bullets.
    /// </summary>
    [Reads(new [] { typeof(SunComponent), typeof(TransformComponent) })]
    [Writes(new [] { typeof(SunComponent) })]
    [Receives(new[] { typeof(CreateSunMessage) })]
    [Sends(new[] { typeof(CreateSpriteMessage), typeof(UpdatePositionMessage), typeof(CreateBulletMessage) })]
    public class SunEngine : Engine
    {
        // Bounds in seconds for the random delay between bursts.
        private float minFireTime = .5f;
        private float maxFireTime = 1.5f;
        // Starts at 2 while fireTimer starts at 5, so the first burst fires as soon as the sun
        // reaches position.
        private float fireTime = 2;
        private float fireTimer = 5;
        // Range for the number of bullets in each ring.
        private int minBullets = 8;
        private int maxBullets = 24;

        public override void Update(double dt)
        {
            if (SomeMessage<CreateSunMessage>())
            {
                // Only one CreateSunMessage is consumed per frame.
                var message = ReadMessage<CreateSunMessage>();

                var (sprite, frames, frameTime) = Game.GetSprite("sun");

                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = message.entity,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    layer = 1,
                    position = new Position2D(Game.renderTarget.Width / 2, -sprite.Height),
                    render = true,
                    scale = Vector2.One,
                    texture = sprite
                });

                SetComponent<SunComponent>(message.entity, default);
            }

            // Nothing more to do without a sun on the field.
            if (!SomeComponent<SunComponent>()) return;

            // Reads a single SunComponent, so only one sun is driven.
            var (_, entity) = ReadComponentIncludingEntity<SunComponent>();
            var transform = GetComponent<TransformComponent>(entity);

            var positionM = new UpdatePositionMessage()
            {
                entity = entity,
                deltaPosition = Vector2.Zero
            };
            
            // Keeps counting during the descent, so waiting time carries into the first burst.
            fireTimer += (float)dt;
            
            // Once at a quarter of the screen height the delta stays zero, so the sun no longer
            // moves.
            if (transform.transform.Position.Y < Game.renderTarget.Height / 4f)
            {
                positionM.deltaPosition = Vector2.UnitY * 150 * (float)dt;
            }
            else if (fireTimer >= fireTime)
            {
                fireTimer = 0;
                // Next burst comes after a random 0.5 to 1.5 seconds.
                fireTime = RNG.GetFloat(minFireTime, maxFireTime);

                var (bulletSprite, frames, frameTime) = Game.GetSprite("enemy-bullet");
                
                var amount = RNG.GetInt(minBullets, maxBullets);

                // Angle between bullets: with amount 12 this is π/6, or 30 degrees.
                var angle = (MathF.PI * 2) / amount;
                // Random rotation so bursts do not all aim the same way.
                var offset = RNG.GetFloat(0, MathF.PI * 2);

                for (var i = 0f; i < MathF.PI * 2; i += angle)
                {
                    var x = MathF.Cos(i + offset);
                    var y = MathF.Sin(i + offset);

                    var pos = Vector2.UnitY * y + Vector2.UnitX * x;

                    SendMessage(new CreateBulletMessage()
                    {
                        owner = entity,
                        damages = Damages.Player,
                        direction = Vector2.Normalize(pos),
                        position = transform.transform.Position,
                        speed = 100,
                        sprite = bulletSprite,
                        frames = frames,
                        frameTime = frameTime
                    });
                }
            }

            // Sent every frame, with a zero delta once the sun has stopped.
            SendMessage(positionM);
        }
    }

    /// <summary>
    /// Spawns tetrahedron enemies that move along looping paths down the screen.
    /// </summary>
    [Reads(new [] { typeof(TetrahedronComponent), typeof(TransformComponent) })]
    [Writes(new [] { typeof(TetrahedronComponent) })]
    [Receives(new[] { typeof(CreateTetrahedronMessage) })]
    [Sends(new[] { typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage) })]
    public class TetrahedronEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var m in ReadMessages<CreateTetrahedronMessage>())
            {
                // Uses the sprite named "d4".
                var (sprite, frames, frameTime) = Game.GetSprite("d4");
                var frameWidth = (int)(sprite.Width / (float)frames);

                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = m.entity,
                    texture = sprite,
                    position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - frameWidth * 4), -sprite.Height * 2),
                    scale = Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    render = true
                });

                var tetrahedron = new TetrahedronComponent()
                {
                    speed = RNG.GetFloat(50, 100)
                };

                SetComponent(m.entity, tetrahedron);
            }
            
            foreach (var (tetrahedron, entity) in ReadComponentsIncludingEntity<TetrahedronComponent>())
            {
                // Horizontal term uses phase 1 / ID, and the vertical term below uses 1 / (ID /
                // 5), which is 5 / ID, so the two oscillations are offset.
                var sin = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * tetrahedron.speed * (float)dt + 1f / entity.ID);
                var cos = MathF.Cos((float)Game.gameTime.TotalGameTime.TotalSeconds * tetrahedron.speed * (float)dt + 1f / (entity.ID / 5f));

                SendMessage(new UpdatePositionMessage()
                {
                    entity = entity,
                    deltaPosition = ((Vector2.UnitY * cos + Vector2.UnitX * sin + Vector2.UnitY) * tetrahedron.speed * (float)dt)
                });
            }
        }
    }

    /// <summary>
    /// Creates text entities and changes their strings.
    /// </summary>
    [Reads(new [] { typeof(TextComponent) })]
    [Writes(new [] { typeof(TextComponent) })]
    [Sends(new[] { typeof(CreateTransformMessage) })]
    [Receives(new[] { typeof(CreateTextMessage), typeof(UpdateTextMessage) })]
    public class TextEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var message in ReadMessages<CreateTextMessage>())
            {
                var text = new TextComponent()
                {
                    text = message.text,
                    font = message.font
                };

                SetComponent(message.entity, text);

                // Places the text with no rotation and unit scale.
                SendMessage(new CreateTransformMessage()
                {
                    entity = message.entity,
                    transform = new Transform2D(message.position, 0, Vector2.One)
                });
            }

            foreach (var message in ReadMessages<UpdateTextMessage>())
            {
                // Requires the entity to already have a TextComponent; only the text changes and
                // the font is kept.
                var text = GetComponent<TextComponent>(message.entity);
                text.text = message.text;

                SetComponent(message.entity, text);
            }
        }
    }

    /// <summary>
    /// Spawns tibia enemies that fall straight down.
    /// </summary>
    [Reads(new [] { typeof(TibiaComponent), typeof(TransformComponent) })]
    [Writes(new [] { typeof(TibiaComponent) })]
    [Receives(new[] { typeof(CreateTibiaMessage) })]
    [Sends(new[] { typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage) })]
    public class TibiaEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (var m in ReadMessages<CreateTibiaMessage>())
            {
                var (sprite, frames, frameTime) = Game.GetSprite("tibia");
                var frameWidth = (int)(sprite.Width / (float)frames);

                SendMessage(new CreateSpriteMessage()
                {
                    color = Color.White,
                    entity = m.entity,
                    texture = sprite,
                    position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - frameWidth * 4), -sprite.Height * 2),
                    scale = Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    render = true
                });

                var tibia = new TibiaComponent()
                {
                    speed = RNG.GetFloat(100, 200)
                };

                SetComponent(m.entity, tibia);
            }
            
            foreach (var (tibia, entity) in ReadComponentsIncludingEntity<TibiaComponent>())
            {
                SendMessage(new UpdatePositionMessage()
                {
                    entity = entity,
                    deltaPosition = (Vector2.UnitY) * tibia.speed * (float)dt
                });
            }
        }
    }
}
