/*
 * Plays runs from Play.Run by holding keys over frames, sending engine messages directly to set up
 * a state, and reading components back by entity. Lives, bombs and blood ranks are checked as
 * numbers and also as HUD entities indexed from zero. Positions are in a 300 by 400 field, with
 * the ship starting at (150, 320) and moving 5 pixels a frame. The tests cover movement, firing,
 * bombs, enemy kinds, hits and scoring, blood pickup, powerups, losing lives and restarting, and
 * several tests use the counts they check to derive rates and limits.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// A run as a player plays it: the ship, waves, hits, blood, powerups and game over.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// Builds a bullet heading down the screen (+Y) at the given position; the damages argument
        /// picks its target, so Damages.Player hurts the ship and Damages.Enemy hurts enemies.
        /// </summary>
        static CreateBulletMessage Bullet(Entity owner, Damages damages, Vector2 position) =>
            new CreateBulletMessage(owner, damages, System.Numerics.Vector2.UnitY, new Position2D(position.X, position.Y), 0, Game.GetSprite("enemy-bullet").sheet, 1, 0);

        /// <summary>
        /// Adds Right or Left to the keys to steer toward a target x, with a dead zone of 2 pixels:
        /// from 100 to 105 adds Right, while from 100 to 101 adds nothing.
        /// </summary>
        static Keys[] Toward(float from, float to, params Keys[] keys) =>
            keys.Concat(to - from > 2 ? new[] { Keys.Right } : to - from < -2 ? new[] { Keys.Left } : new Keys[0]).ToArray();

        [Fact]
        public void ShipAndHudAppearAndTheShipMovesWithinTheScreenFiresAndBombs()
        {
            using var play = Play.Run();
            var ship = play.Player;
            // The ship starts at (150, 320) with three life and three bomb HUD entities and a
            // score text of 0 near the left edge.
            Assert.Equal(new Vector2(150, 320), play.Position(ship));
            Assert.Equal(3, play.All<LifeComponent>().Count);
            Assert.Equal(3, play.All<BombComponent>().Count);
            var score = play.All<ScoreComponent>().Keys.Single();
            Assert.Equal("0", play.All<TextComponent>()[score].text);
            Assert.InRange(play.Position(score).X, 0, 20);
            Assert.True(Play.Pixels(new Color(90, 200, 255), new Rectangle(140, 310, 20, 20)) > 100);
            Assert.True(Play.Pixels(new Color(247, 226, 107)) > 1000);

            play.Frames(20, Keys.Right);
            // Twenty frames of Right move the ship 100 pixels, 5 a frame.
            Assert.Equal(250, play.Position(ship).X, 2);
            play.Frames(20, Keys.Up, Keys.Left);
            // Twenty frames up and left also cover a straight-line distance of 100, so diagonal
            // speed is the same 5 a frame.
            Assert.Equal(100, (play.Position(ship) - new Vector2(250, 320)).Length(), 2);
            play.Frames(60, Keys.Down, Keys.Left);
            play.Frames(2);
            // Sixty frames down and left stop the ship at the corner (0, 400), so its position is
            // clamped to the field.
            Assert.Equal(new Vector2(0, 400), play.Position(ship));

            play.Frames(1, Keys.Z);
            play.Frames(1);
            // One shot makes one bullet that hurts enemies and travels up (-Y).
            var shot = Assert.Single(play.All<BulletComponent>().Values, b => b.damages == Damages.Enemy);
            Assert.Equal(-System.Numerics.Vector2.UnitY, shot.direction);

            play.Press(Keys.X);
            // One press of X uses one bomb, leaving HUD bombs 0 and 1.
            Assert.Equal(new[] { 0, 1 }, play.All<BombComponent>().Values.Select(b => b.bomb).OrderBy(b => b));
        }

        [Fact]
        public void WavesOfTheFirstKindsSpawnAboveTheScreenFallAndArePastTheBottomRemoved()
        {
            using var play = Play.Run();
            play.Frames(1);
            var enemies = play.All<EnemyComponent>();
            Assert.NotEmpty(enemies);
            // New enemies appear above the top edge.
            Assert.All(enemies.Keys, e => Assert.True(play.Position(e).Y < 0));

            var lastY = new Dictionary<Entity, float>();
            var removed = 0;
            // Holding Down and Left keeps the ship in the bottom-left corner while enemies pass
            // for 900 frames.
            for (var i = 0; i < 900; i++)
            {
                play.Frames(1, Keys.Down, Keys.Left);
                foreach (var gone in lastY.Keys.Where(e => !enemies.ContainsKey(e)).ToList())
                {
                    // An enemy counts as removed only if its last y was past the bottom edge of
                    // 400.
                    if (lastY[gone] > 400) removed++;
                    lastY.Remove(gone);
                }
                foreach (var enemy in enemies.Keys)
                {
                    Assert.True(play.All<FishComponent>().ContainsKey(enemy) || play.All<TibiaComponent>().ContainsKey(enemy));
                    // Each enemy stays between y -40 and a sprite height plus 4 below the bottom,
                    // and its y never decreases from frame to frame.
                    Assert.InRange(play.Position(enemy).Y, -40, 400 + play.All<SpriteComponent>()[enemy].texture.Height + 4);
                    if (lastY.ContainsKey(enemy)) Assert.True(play.Position(enemy).Y >= lastY[enemy]);
                    lastY[enemy] = play.Position(enemy).Y;
                }
                foreach (var powerup in play.All<PowerupComponent>().Keys)
                    Assert.True(play.Position(powerup).Y <= 401);
            }
            Assert.True(removed > 0);
        }

        [Fact]
        public void AfterFourBossesEveryKindComesMovesDownAndTheShootersFire()
        {
            using var play = Play.Run();
            // Four bosses are summoned and killed first.
            for (var k = 0; k < 4; k++) BossTests.Kill(play, BossTests.Summon(play));
            var kinds = new Dictionary<string, System.Func<Entity, bool>>
            {
                ["fish"] = e => play.All<FishComponent>().ContainsKey(e), ["tibia"] = e => play.All<TibiaComponent>().ContainsKey(e),
                ["tulip"] = e => play.All<TulipComponent>().ContainsKey(e), ["daffodil"] = e => play.All<DaffodilComponent>().ContainsKey(e),
                ["knife"] = e => play.All<KnifeComponent>().ContainsKey(e), ["crown"] = e => play.All<CrownComponent>().ContainsKey(e),
                ["star"] = e => play.All<StarComponent>().ContainsKey(e), ["ouroboros"] = e => play.All<OuroborosComponent>().ContainsKey(e),
                ["tetrahedron"] = e => play.All<TetrahedronComponent>().ContainsKey(e), ["octahedron"] = e => play.All<OctahedronComponent>().ContainsKey(e),
            };
            play.clearBelow = 280;
            play.Calm(1);
            // A hundred spawn requests make each of the ten kinds appear; kinds.Single throws if
            // an enemy matches no kind or more than one.
            for (var i = 0; i < 100; i++) play.Send(new CreateEnemyMessage());
            play.Calm(1);
            var start = play.All<EnemyComponent>().Keys.ToDictionary(e => e, e => (kind: kinds.Single(k => k.Value(e)).Key, y: play.Position(e).Y));
            Assert.Equal(kinds.Keys.OrderBy(k => k), start.Values.Select(s => s.kind).Distinct().OrderBy(k => k));

            var moved = new HashSet<string>();
            var fired = new HashSet<string>();
            for (var i = 0; i < 180; i++)
            {
                play.Calm(1);
                foreach (var (enemy, (kind, y)) in start)
                    if (!play.All<EnemyComponent>().ContainsKey(enemy) || (kinds[kind](enemy) && play.Position(enemy).Y > y + 20)) moved.Add(kind);
                foreach (var bullet in play.All<BulletComponent>().Values.Where(b => start.ContainsKey(b.owner) && kinds[start[b.owner].kind](b.owner)))
                    fired.Add(start[bullet.owner].kind);
            }
            Assert.Equal(kinds.Keys.OrderBy(k => k), moved.OrderBy(k => k));
            // Every kind seen firing must be tulip, crown or ouroboros.
            Assert.Superset(new HashSet<string> { "tulip", "crown", "ouroboros" }, fired);
        }

        [Fact]
        public void BulletsHitFlickerAndKillAnEnemyForBloodSoundAndScore()
        {
            using var play = Play.Run();
            play.Frames(1);
            var target = play.All<EnemyComponent>().Keys.First();
            var maxHitPoints = play.All<EnemyComponent>()[target].maxHitPoints;
            var texture = play.All<SpriteComponent>()[target].texture;
            var hitPoints = new List<int>();
            var flickered = false;
            var (score, blood, lastPosition) = (0, 0, Vector2.Zero);

            // The ship steers under the target while shooting, and the score, blood count and
            // position are recorded before each frame, so after the loop they hold the values from
            // the frame before the kill.
            for (var i = 0; i < 900 && play.All<EnemyComponent>().ContainsKey(target); i++)
            {
                (score, blood, lastPosition) = (play.One<ScoreComponent>().score, play.All<BloodComponent>().Count, play.Position(target));
                hitPoints.Add(play.All<EnemyComponent>()[target].hitPoints);
                play.Frames(1, Toward(play.Position(play.Player).X, lastPosition.X, Keys.Z));
                flickered |= play.All<FlickerComponent>().ContainsKey(target);
            }

            Assert.False(play.All<EnemyComponent>().ContainsKey(target));
            Assert.True(flickered);
            var seen = hitPoints.Distinct().ToList();
            Assert.Equal(maxHitPoints, seen[0]);
            // Each step between the distinct hit point values seen is exactly one, so every hit at
            // rank 0 removes one point.
            Assert.All(seen.Zip(seen.Skip(1)), step => Assert.Equal(1, step.First - step.Second));
            // A kill adds 100 per maximum hit point; an enemy with 5 adds 500.
            Assert.Equal(score + maxHitPoints * 100, play.One<ScoreComponent>().score);
            Assert.Equal(SoundState.Playing, Game.GetSound("enemy_death").State);
            var burst = play.All<BloodComponent>().Keys.Count(d => Vector2.Distance(play.Position(d), lastPosition) < 5);
            // The burst within 5 pixels of where the enemy died has at least one drop per pixel of
            // the sprite's width plus height; a 16 by 16 sprite gives at least 32.
            Assert.True(burst >= texture.Width + texture.Height);
        }

        [Fact]
        public void BloodNearTheShipIsPulledInAndFillsTheMeterWhileFarBloodFallsAway()
        {
            using var play = Play.Run();
            var ship = play.Position(play.Player);
            // Twenty drops are placed 40 pixels above the ship, and five more 120 pixels to its
            // left near the top.
            play.Send(new CreateBloodMessage(20, new Position2D(ship.X, ship.Y - 40), 0));
            play.Send(new CreateBloodMessage(5, new Position2D(ship.X - 120, 100), 0));
            play.Calm(20);
            // The near drops fill the meter to 20, while the five far drops are still there.
            Assert.Equal(20, play.One<PlayerComponent>().blood);
            Assert.True(Play.Pixels(new Color(190, 38, 51)) > 0);
            Assert.Equal(5, play.All<BloodComponent>().Count);

            play.Calm(120);
            // After 120 more frames the far drops are gone and the meter is still 20.
            Assert.Empty(play.All<BloodComponent>());
            Assert.Equal(20, play.One<PlayerComponent>().blood);
        }

        [Fact]
        public void APowerupFallsWithAWobbleAndTouchingItGivesItsBonus()
        {
            using var play = Play.Run();
            play.Send(new CreatePowerupMessage());
            play.Frames(1);
            var (powerup, kind) = play.All<PowerupComponent>().Select(p => (p.Key, p.Value.type)).Single();
            var start = play.Position(powerup);
            play.Frames(30);
            // The powerup falls 25 pixels in 30 frames, five sixths of a pixel a frame, while its
            // x changes.
            Assert.Equal(start.Y + 25, play.Position(powerup).Y, 1);
            Assert.NotEqual(start.X, play.Position(powerup).X);

            (int, int, int) Counts() => (play.One<PlayerComponent>().bullets, play.All<LifeComponent>().Count, play.All<BombComponent>().Count);
            var before = Counts();
            for (var i = 0; i < 300 && play.All<PowerupComponent>().ContainsKey(powerup); i++)
            {
                // The counts are taken before each step, so after the loop they are the ones from
                // just before the pickup.
                before = Counts();
                play.Calm(1, Toward(play.Position(play.Player).X, play.Position(powerup).X, Keys.Up));
            }
            play.Frames(1);

            Assert.False(play.All<PowerupComponent>().ContainsKey(powerup));
            // Exactly one of the three counts should gain one, picked by the powerup's type.
            var gained = (kind == PowerupType.Bullet ? 1 : 0, kind == PowerupType.Life ? 1 : 0, kind == PowerupType.Bomb ? 1 : 0);
            Assert.Equal((before.Item1 + gained.Item1, before.Item2 + gained.Item2, before.Item3 + gained.Item3), Counts());
            Assert.Equal(SoundState.Playing, Game.GetSound("powerup").State);
        }

        [Fact]
        public void HitsCostLivesRankAndScoreUntilGameOverAndTryAgainStartsAFreshRun()
        {
            using var play = Play.Run();
            // 7171 blood messages in total reach rank 3 with 8192 needed next; required blood
            // doubles per rank, as rank 1 below needs 2048.
            for (var i = 0; i < 1025 + 2049 + 4097; i++) play.Send(new GetBloodMessage());
            play.Frames(1);
            Assert.Equal((3, 8192), (play.One<PlayerComponent>().bloodRank, play.One<PlayerComponent>().requiredBlood));

            var ship = play.Player;
            play.Send(Bullet(ship, Damages.Player, play.Position(ship)));
            play.Frames(2);
            var player = play.One<PlayerComponent>();
            // One hit costs a life, two blood ranks and 200 points, taking the score from 0 to
            // -200.
            Assert.Equal((2, 1, 2048, -200), (player.lives, player.bloodRank, player.requiredBlood, play.One<ScoreComponent>().score));
            Assert.Equal(new[] { 0, 1 }, play.All<LifeComponent>().Values.Select(l => l.life).OrderBy(l => l));
            Assert.True(play.All<FlickerComponent>().ContainsKey(ship));
            // The ship does not collide while it flickers; after 125 frames collisions and the
            // flicker have switched back.
            Assert.False(play.All<ShapeComponent>()[ship].colliding);
            play.Calm(125);
            Assert.True(play.All<ShapeComponent>()[ship].colliding);
            Assert.False(play.All<FlickerComponent>().ContainsKey(ship));

            for (var i = 0; i < 3; i++)
            {
                // Three kills take the remaining two lives and end the run, removing the player,
                // bomb and life entities.
                play.Send(new KillPlayerMessage());
                play.Frames(2);
            }
            Assert.Empty(play.All<PlayerComponent>());
            Assert.Empty(play.All<BombComponent>());
            Assert.Empty(play.All<LifeComponent>());
            play.Frames(60);
            Assert.Equal(SoundState.Playing, Game.GetMusic("game-over").State);
            var texts = play.Texts();
            // The second text is one of the lines in game-overs.txt, followed by the three menu
            // entries.
            Assert.Contains(texts[1], File.ReadAllLines("Content/game-overs.txt"));
            Assert.Equal(new[] { "TRY AGAIN", "OPTIONS", "QUIT" }, texts.Skip(2));

            // Z on TRY AGAIN clears enemies, bullets, powerups and the score, and two frames later
            // the ship has three lives again.
            play.Frames(1, Keys.Z);
            Assert.Empty(play.All<EnemyComponent>());
            Assert.Empty(play.All<BulletComponent>());
            Assert.Empty(play.All<PowerupComponent>());
            Assert.Equal(0, play.One<ScoreComponent>().score);
            play.Frames(2);
            Assert.Equal(3, play.One<PlayerComponent>().lives);
        }

        [Fact]
        public void TheSpreadGrowsWithBulletPowerupsSpendsAmmoOnSideBulletsAndShrinksWhenItRunsOut()
        {
            using var play = Play.Run();
            // With ammo 10, two bullet powerups give 3 bullets and set ammo to 250.
            play.Change<PlayerComponent>(p => { p.ammo = 10; return p; });
            play.Send(new GetPowerupMessage { powerupType = PowerupType.Bullet });
            play.Frames(1);
            play.Send(new GetPowerupMessage { powerupType = PowerupType.Bullet });
            play.Frames(1);
            Assert.Equal((3, 250), (play.One<PlayerComponent>().bullets, play.One<PlayerComponent>().ammo));

            play.Frames(1, Keys.Z);
            play.Frames(1);
            var xs = play.All<BulletComponent>().Values.Select(b => b.direction.X).OrderBy(x => x).ToList();
            Assert.Equal(3, xs.Count);
            // The middle bullet goes straight up and the two side bullets mirror each other, more
            // than 0.1 to each side.
            Assert.Equal(0, xs[1]);
            Assert.Equal(-xs[0], xs[2], 5);
            Assert.True(xs[2] > 0.1f);
            // One shot costs 2 ammo, one per side bullet.
            Assert.Equal(248, play.One<PlayerComponent>().ammo);

            // With ammo 2, holding fire runs it out, which drops to 2 bullets and sets ammo back
            // to 250.
            play.Change<PlayerComponent>(p => { p.ammo = 2; return p; });
            play.Frames(10, Keys.Z);
            Assert.Equal((2, 250), (play.One<PlayerComponent>().bullets, play.One<PlayerComponent>().ammo));
        }

        [Fact]
        public void ABombTurnsEveryEnemyBulletIntoBloodOncePerPress()
        {
            using var play = Play.Run();
            var ship = play.Player;
            // Three bullets that hurt the ship and one that hurts enemies.
            for (var i = 0; i < 3; i++) play.Send(Bullet(ship, Damages.Player, new Vector2(40 + 100 * i, 100)));
            play.Send(Bullet(ship, Damages.Enemy, new Vector2(150, 200)));
            play.Frames(1);
            var blood = play.All<BloodComponent>().Count;

            // Holding X for ten frames spends only one bomb, 3 down to 2.
            play.Frames(10, Keys.X);
            Assert.Equal(2, play.All<BombComponent>().Count);
            Assert.Equal(Damages.Enemy, Assert.Single(play.All<BulletComponent>().Values).damages);
            // Only the player's bullet is left, and each of the three converted bullets made
            // between 5 and 19 drops of blood.
            Assert.InRange(play.All<BloodComponent>().Count - blood, 3 * 5, 3 * 19);
        }

        [Fact]
        public void BulletDamageIsOnePlusTheBloodRank()
        {
            using var play = Play.Run();
            // 1025 blood raises the rank to 1, so a bullet deals 1 + 1 = 2.
            for (var i = 0; i < 1025; i++) play.Send(new GetBloodMessage());
            play.Frames(1);
            var enemy = play.All<EnemyComponent>().Keys.First();
            play.Send(Bullet(play.Player, Damages.Enemy, play.Position(enemy)));
            play.Frames(3);
            var hit = play.All<EnemyComponent>()[enemy];
            Assert.Equal(hit.maxHitPoints - 2, hit.hitPoints);
        }

        [Fact]
        public void TouchingAnEnemyCostsALifeExceptWhileTheShipFlickers()
        {
            using var play = Play.Run();
            var ship = play.Player;
            var enemy = play.All<EnemyComponent>().Keys.First();
            // Puts the enemy on the ship's start position every frame, so contact lasts for the
            // whole hold.
            void Hold(int frames)
            {
                for (var i = 0; i < frames; i++)
                {
                    play.Send(new SetPositionMessage { entity = enemy, position = new Position2D(150, 320) });
                    play.Frames(1);
                }
            }
            Hold(110);
            // The first contact costs one life, and the flicker keeps later frames of the 110 from
            // costing more.
            Assert.Equal(2, play.One<PlayerComponent>().lives);
            Hold(20);
            // Twenty more frames of contact cost a second life.
            Assert.Equal(1, play.One<PlayerComponent>().lives);
        }

        [Fact]
        public void PowerupsAddABulletALifeUpToSixOrABomb()
        {
            using var play = Play.Run();
            foreach (var kind in new[] { PowerupType.Bullet, PowerupType.Bomb, PowerupType.Life, PowerupType.Life, PowerupType.Life, PowerupType.Life })
            {
                play.Send(new GetPowerupMessage { powerupType = kind });
                play.Frames(1);
            }
            play.Frames(1);
            var player = play.One<PlayerComponent>();
            // Bullets go 1 to 2 and bombs 3 to 4, while four lives on top of 3 stop at 6 instead
            // of 7.
            Assert.Equal((2, 4, 6), (player.bullets, player.bombs, player.lives));
            Assert.Equal(Enumerable.Range(0, 6), play.All<LifeComponent>().Values.Select(l => l.life).OrderBy(l => l));
            Assert.Equal(Enumerable.Range(0, 4), play.All<BombComponent>().Values.Select(b => b.bomb).OrderBy(b => b));
        }
    }
}
