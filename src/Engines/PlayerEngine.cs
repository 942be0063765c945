/*
 * Runs the player ship each frame. On a create request it spawns the ship, a row of life icons, a
 * column of bomb icons, the score and the opening music. After that it turns hit, pickup, blood
 * and input messages into changes on the single PlayerComponent. Life and bomb icons are separate
 * entities tagged with an index, and they stay matched to the lives and bombs counts because the
 * code adds or removes the icon whose index equals the count. A cooldown timer held in the engine
 * gates firing, and movement goes out as a position delta. The changed component is written back
 * at the end of the frame.
 */
using System.Linq;
using System.Numerics;
using Encompass;
using Shmup.Components;
using Shmup.Messages;


namespace Shmup.Engines
{
    [Reads(
        typeof(PlayerComponent),
        typeof(TransformComponent),
        typeof(ShapeComponent),
        typeof(SpriteComponent),
        typeof(LifeComponent),
        typeof(BulletComponent),
        typeof(BombComponent),
        typeof(VictoryComponent))]
    [Writes(
        typeof(PlayerComponent),
        typeof(LifeComponent),
        typeof(BombComponent))]
    [Receives(
        typeof(CreatePlayerMessage),
        typeof(InputMessage),
        typeof(KillPlayerMessage),
        typeof(GetPowerupMessage),
        typeof(GetBloodMessage))]
    [Sends(
        typeof(CreateSpriteMessage),
        typeof(UpdatePositionMessage),
        typeof(CreateBulletMessage),
        typeof(UpdateShapeMessage),
        typeof(UpdateSpriteMessage),
        typeof(FlickerMessage),
        typeof(CreateBloodMessage),
        typeof(CreateScoreMessage),
        typeof(CreateBloodMessage),
        typeof(PlaySoundMessage),
        typeof(PlayMusicMessage),
        typeof(ChangeScoreMessage))]
    public class PlayerEngine : Engine
    {
        /// <summary>
        /// Horizontally centred and four fifths of the way down the render target. It is computed
        /// when the engine is constructed, so the render target must already exist by then.
        /// </summary>
        MoonTools.Core.Structs.Position2D startPosition = new MoonTools.Core.Structs.Position2D(
            Game.renderTarget.Width / 2,
            Game.renderTarget.Height - Game.renderTarget.Height / 5
        );
        /// <summary>
        /// Seconds since the last volley. Firing is allowed once it reaches the player's fireDelay.
        /// </summary>
        float fireTimer = 0.1f;
        bool canFire = true;
        /// <summary>
        /// How long the "boss" track plays after a player is created before the engine switches to
        /// "default". It is measured by summing dt.
        /// </summary>
        float bossMusicTime = 10.235294f;
        float bossMusicTimer;
        /// <summary>
        /// Ensures the switch to "default" music is sent once rather than every frame after the
        /// timer runs out.
        /// </summary>
        bool bossMusic = true;

        public override void Update(double dt)
        {
            // The PlayerComponent check means a second create request is ignored while a player
            // exists.
            if (SomeMessage<CreatePlayerMessage>() && !SomeComponent<PlayerComponent>())
            {
                var playerEntity = CreateEntity();
                var newPlayer = new PlayerComponent(300f, 0.1f, 3, 1, 3, 250, 1024);
                SetComponent(playerEntity, newPlayer);
                // Starting the timer at the full delay makes the first shot available straight
                // away.
                fireTimer = newPlayer.fireDelay;

                var (tex, frames, frameTime) = Game.GetSprite("player");
                SendMessage(new CreateSpriteMessage(playerEntity, startPosition, tex, Vector2.One, frame: 0, frames: frames, frameTime: frameTime, layer: 1));

                //lives
                var (livestex, livesframes, livestime) = Game.GetSprite("life");
                // Width of a single animation frame, not of the whole sheet.
                var width = livestex.Width / livesframes;
                // Icons run left to right along the bottom edge, each 1.25 frame widths apart.
                // With a frame width of 16 the centres fall at 8, 28 and 48.
                for (var i = 0; i < newPlayer.lives; i++)
                {
                    var liveentity = CreateEntity();
                    SendMessage(new CreateSpriteMessage(
                        liveentity,
                        new MoonTools.Core.Structs.Position2D(
                            i * (width + width / 4f) + width / 2f, Game.renderTarget.Height - livestex.Height / 2f),
                            livestex, Vector2.One, frame: 0, frames: livesframes, frameTime: livestime, layer: 2));
                    // The index lets a later hit remove exactly the icon whose index equals the
                    // remaining lives.
                    SetComponent(liveentity, new LifeComponent(i));
                }

                //bombs
                var (bombstex, bombsframes, bombstime) = Game.GetSprite("bomb");
                // Bomb icons stack upward from the bottom right, each 1.25 texture heights apart,
                // and are tagged with their index like the life icons.
                for (var i = 0; i < newPlayer.bombs; i++)
                {
                    var bombentity = CreateEntity();
                    SendMessage(new CreateSpriteMessage(
                        bombentity,
                        new MoonTools.Core.Structs.Position2D(
                            Game.renderTarget.Width - bombstex.Width / 4f, Game.renderTarget.Height - (i * (bombstex.Height + bombstex.Height / 4f) + bombstex.Height / 2f)),
                            bombstex, Vector2.One, frame: 0, frames: bombsframes, frameTime: bombstime, layer: 2));
                    SetComponent(bombentity, new BombComponent(i));
                }

                // score
                SendMessage(new CreateScoreMessage());

                // music
                SendMessage(new PlayMusicMessage("boss"));
                // Restarts the countdown so a new player hears the boss track again before it
                // switches.
                bossMusicTimer = 0;
                bossMusic = true;
            }

            // Nothing below runs without a player, or once a VictoryComponent exists.
            if (!SomeComponent<PlayerComponent>() || SomeComponent<VictoryComponent>()) return;

            if (bossMusicTimer < bossMusicTime)
            {
                bossMusicTimer += (float)dt;
            }
            else if (bossMusic)
            {
                SendMessage(new PlayMusicMessage("default"));
                bossMusic = false;
            }

            var (player, entity) = ReadComponentIncludingEntity<PlayerComponent>();

            if (fireTimer < player.fireDelay)
            {
                fireTimer += (float)dt;
                canFire = false;
            }
            else canFire = true;


            // Skips the frame until the ship has a transform to move and fire from.
            if (!HasComponent<TransformComponent>(entity)) return;

            var transform = GetComponent<TransformComponent>(entity);
            var shape = GetComponent<ShapeComponent>(entity);
            var sprite = GetComponent<SpriteComponent>(entity);


            // Only one hit is applied per frame, however many KillPlayerMessages arrived.
            if (SomeMessage<KillPlayerMessage>())
            {
                player.lives--;

                var oldBloodRank = player.bloodRank;

                if (player.bloodRank > 0)
                {
                    // Blood rank halves and the blood threshold shrinks to match. Rank 3 divides
                    // requiredBlood by ceil(1.5)*2 = 4 and leaves rank 1. Rank 1 divides it by 2
                    // and leaves rank 0.
                    player.requiredBlood /= (int)(System.MathF.Ceiling(player.bloodRank / 2f) * 2f);
                    player.bloodRank /= 2;
                }
                // Costs 100 points per rank lost, so going from rank 3 to rank 1 sends -200. At
                // rank 0 the change is 0.
                SendMessage(new ChangeScoreMessage(-((oldBloodRank - player.bloodRank) * 100)));

                player.blood = 0;

                // A hit takes away one bullet stream but never drops below a single stream.
                if (player.bullets > 1)
                {
                    player.bullets -= 1;
                }

                Game.game.Sleep(0.075f);
                Game.game.Shake(15f, 0.3f);
                // The ship flickers for 2 after a hit, whether or not it survives.
                SendMessage(new FlickerMessage { entity = entity, time = 2 });

                // Lives were already decremented, so the ship dies on the hit taken at 0 lives. It
                // then returns before the component is written back.
                if (player.lives < 0)
                {
                    SendMessage(new PlaySoundMessage("player_death"));
                    SendMessage(new PlayMusicMessage("game-over"));
                    Destroy(entity);
                    //remove bombs
                    foreach (var (_, bomb) in ReadComponentsIncludingEntity<BombComponent>())
                    {
                        Destroy(bomb);
                    }
                    return;
                }

                SendMessage(new PlaySoundMessage("player_hurt"));
                // Removes the icon whose index equals the new lives count: going from 3 to 2
                // removes icon 2. First throws if no icon has that index.
                var life = ReadComponentsIncludingEntity<LifeComponent>().First(l => l.Item1.life == player.lives).Item2;
                Destroy(life);
            }

            foreach (var msg in ReadMessages<GetPowerupMessage>())
            {
                SendMessage(new PlaySoundMessage("powerup"));
                if (msg.powerupType == PowerupType.Bullet)
                {
                    player.bullets++;
                    player.ammo = player.maxAmmo;
                }
                else if (msg.powerupType == PowerupType.Life)
                {
                    // Lives are capped at 6. A Life powerup at the cap still plays the sound but
                    // adds nothing.
                    if (player.lives < 6)
                    {
                        // The new icon takes index lives before the increment, so it lands
                        // directly right of the current last icon.
                        var liveentity = CreateEntity();

                        var (livestex, livesframes, livestime) = Game.GetSprite("life");
                        var width = livestex.Width / livesframes;
                        SendMessage(new CreateSpriteMessage(
                            liveentity,
                                new MoonTools.Core.Structs.Position2D(
                                player.lives * (width + width / 4f) + width / 2f, Game.renderTarget.Height - livestex.Height / 2f),
                                livestex, Vector2.One, frame: 0, frames: livesframes, frameTime: livestime, layer: 2));
                        SetComponent(liveentity, new LifeComponent(player.lives));

                        player.lives++;
                    }
                }
                else if (msg.powerupType == PowerupType.Bomb)
                {
                    // bombs
                    var (bombstex, bombsframes, bombstime) = Game.GetSprite("bomb");

                    // Bombs have no cap. The new icon goes on top of the stack at the index equal
                    // to the current count.
                    var newbombindex = player.bombs;
                    var bombentity = CreateEntity();
                    SendMessage(new CreateSpriteMessage(
                        bombentity,
                            new MoonTools.Core.Structs.Position2D(
                            Game.renderTarget.Width - bombstex.Width / 4f, Game.renderTarget.Height - (newbombindex * (bombstex.Height + bombstex.Height / 4f) + bombstex.Height / 2f)),
                            bombstex, Vector2.One, frame: 0, frames: bombsframes, frameTime: bombstime, layer: 2));
                    SetComponent(bombentity, new BombComponent(newbombindex));

                    player.bombs++;
                }
            }

            foreach (var _ in ReadMessages<GetBloodMessage>())
            {
                player.blood++;
                // The comparison is strict, so with requiredBlood 4 the fifth pickup ranks up.
                // Each rank-up doubles the threshold and clears the count.
                if (player.blood > player.requiredBlood)
                {
                    player.requiredBlood *= 2;
                    player.blood = 0;
                    player.bloodRank++;

                    SendMessage(new PlaySoundMessage("blood_up"));
                }
            }

            var inputs = ReadMessages<InputMessage>();
            var inputDirection = Vector2.Zero;
            // Each held direction adds a unit vector, so Up and Down together cancel to zero.
            foreach (var input in inputs)
            {
                if (input.action == Action.Up)
                {
                    inputDirection -= Vector2.UnitY;
                }
                else if (input.action == Action.Down)
                {
                    inputDirection += Vector2.UnitY;
                }
                else if (input.action == Action.Left)
                {
                    inputDirection -= Vector2.UnitX;
                }
                else if (input.action == Action.Right)
                {
                    inputDirection += Vector2.UnitX;
                }
                else if (input.action == Action.Bomb)
                {
                    // Triggers only on a fresh press, not while the key is held, and only with a
                    // bomb left.
                    if (!input.held && player.bombs > 0)
                    {
                        // clear screen
                        SendMessage(new PlaySoundMessage("bomb"));

                        player.bombs--;
                        // After the decrement, the icon whose index equals the new count is the
                        // topmost one, so the stack shrinks from the top.
                        var bomb = ReadComponentsIncludingEntity<BombComponent>().First(b => b.Item1.bomb == player.bombs).Item2;
                        Destroy(bomb);


                        // The bomb clears every bullet that damages the player and leaves a blood
                        // burst where each one was.
                        foreach (var (component, bullet) in ReadComponentsIncludingEntity<BulletComponent>())
                        {
                            if (component.damages == Damages.Player)
                            {
                                Destroy(bullet);

                                var bulletTransform = GetComponent<TransformComponent>(bullet);
                                SendMessage(new CreateBloodMessage(RNG.GetInt(5, 20), bulletTransform.transform.Position, 64));
                            }
                        }
                    }
                }
                else if (input.action == Action.Shoot)
                {
                    if (canFire)
                    {
                        var (tex, frames, frameTime) = Game.GetSprite("player-bullet");
                        SendMessage(new PlaySoundMessage("player_shoot"));
                        // Stream 0 always flies straight up. Other streams alternate right for odd
                        // i and left for even i. With 3 streams, i=1 gets x=(1/3)*(2/3)*0.5 ≈
                        // 0.111 and i=2 gets ≈ -0.111. With 2 streams, i=1 gets (1/2)*(1/2)*0.5 =
                        // 0.125.
                        for (var i = 0; i < player.bullets; i++)
                        {
                            var direction = -Vector2.UnitY;
                            if (player.bullets % 2 == 0)
                            {
                                direction.X += i > 0 ? ((float)i / player.bullets) * (1f - 1f / player.bullets) * (i % 2 == 0 ? -1 : 1) : 0;
                            }
                            else
                            {
                                direction.X += i > 0 ? ((float)(i % 2 == 0 ? i - 1 : i) / player.bullets) * (1f - 1f / player.bullets) * (i % 2 == 0 ? -1 : 1) : 0;
                            }
                            direction.X *= 0.5f;
                            SendMessage(new CreateBulletMessage
                            {
                                owner = entity,
                                damages = Damages.Enemy,
                                direction = Vector2.Normalize(direction),
                                position = transform.transform.Position,
                                speed = 500,
                                sprite = tex,
                                frames = frames,
                                frameTime = frameTime
                            }
                            );

                            // Only the extra streams use ammo, so a single-stream volley is free.
                            if (i > 0) player.ammo--;
                        }

                        // Running out of ammo refills it but drops one stream, so multi-stream
                        // power wears off with use.
                        if (player.ammo <= 0)
                        {
                            player.ammo = player.maxAmmo;
                            player.bullets -= 1;
                        }

                        fireTimer = 0;
                        Game.game.Shake(2f, 0.1f);
                    }
                }
            }
            // Normalizing stops diagonals from moving faster. The zero check avoids dividing by a
            // zero length when no direction is held.
            if (inputDirection.Length() != 0) inputDirection /= inputDirection.Length();
            var position = inputDirection * player.moveSpeed * (float)dt;
            // The changes made to player above only persist once the component is set again.
            SetComponent(entity, player);
            SendMessage(new UpdatePositionMessage
            {
                entity = entity,
                deltaPosition = position,
            }
            );
        }
    }
}
