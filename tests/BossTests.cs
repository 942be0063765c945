/*
 * Drives the game through Play in frames of 1/60 s. Summon sends a CreateBossMessage and runs one
 * calm frame. Kill deals a boss its full hit points and runs three calm frames. AwaitShots waits
 * for the boss to fire. Each test starts its own run with Play.Run and disposes it through using.
 */
using System;
using System.Linq;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Shmup.Components;
using Shmup.Messages;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// The five bosses, their deaths and the victory; bosses are asked for as LevelEngine asks.
    /// </summary>
    public class BossTests
    {
        /// <summary>
        /// Display names in the order the bosses come, so index k names the k-th summon of a run.
        /// </summary>
        static readonly string[] names = { "GIANT SHRIMP", "THE SUN", "DEATH", "THE SERAPH", "GOD" };

        /// <summary>
        /// Single throws unless exactly one boss exists after the frame, so a caller must kill the
        /// previous boss before summoning again.
        /// </summary>
        internal static Entity Summon(Play play)
        {
            play.Send(new CreateBossMessage());
            play.Calm(1);
            return play.All<BossComponent>().Keys.Single();
        }

        internal static void Kill(Play play, Entity boss)
        {
            // The damage equals the boss's current hit points. The bonus test's empty boss list
            // shows the three calm frames after it are enough for the death to take effect.
            play.Send(new DamageEnemyMessage { entity = boss, amount = play.All<EnemyComponent>()[boss].hitPoints });
            play.Calm(3);
        }

        /// <summary>
        /// The boss's bullets made in the frame just run (Calm clears the older ones).
        /// </summary>
        static int Shots(Play play, Entity boss) => play.All<BulletComponent>().Values.Count(b => b.owner == boss);

        static void AwaitShots(Play play, Entity boss)
        {
            // Waits at most 600 frames (ten seconds) and stops on the first frame that leaves a
            // shot of this boss.
            for (var i = 0; i < 600 && Shots(play, boss) == 0; i++) play.Calm(1);
            Assert.True(Shots(play, boss) > 0);
        }

        [Fact]
        public void TheFirstBossComesAfterThirtySecondsOnAClearFieldWithItsNameAndMusicAndStopsTheWaves()
        {
            using var play = Play.Run();
            var frames = 0;
            while (play.All<BossComponent>().Count == 0 && frames++ < 2000) play.Calm(1);
            // frames counts the calm frames run before a boss appears, because frames++ is
            // evaluated only while none exists. So 30 to 30.2 s means 1800 to 1812 frames. If no
            // boss comes, frames ends at 2001 and the range fails.
            Assert.InRange(frames / 60f, 30, 30.2f);
            var boss = play.All<BossComponent>().Keys.Single();
            Assert.Equal("GIANT SHRIMP", play.All<BossComponent>()[boss].displayName);

            // Plain frames, not Calm, so a wave enemy would not be cleared; a single enemy left
            // means only the boss is on the field.
            play.Frames(60);
            Assert.Single(play.All<EnemyComponent>());
            Assert.Equal(SoundState.Playing, Game.GetMusic("boss").State);
            // The strip checked runs from x 200 to 300 and y 0 to 16 at the top of the 300x400
            // screen.
            Assert.True(Play.Pixels(Color.White, new Rectangle(200, 0, 100, 16)) > 20);

            var blood = play.All<BloodComponent>().Count;
            play.Send(new DamageEnemyMessage { entity = boss, amount = 1 });
            play.Frames(1);
            Assert.True(play.All<BloodComponent>().Count > blood);
            Assert.False(play.All<FlickerComponent>().ContainsKey(boss));
        }

        [Fact]
        public void TheFiveBossesArriveInTurnEnterFromTheTopAndFire()
        {
            using var play = Play.Run();
            Func<Entity, bool>[] kinds =
            {
                e => play.All<ShrimpComponent>().ContainsKey(e), e => play.All<SunComponent>().ContainsKey(e),
                e => play.All<DeathComponent>().ContainsKey(e), e => play.All<SeraphComponent>().ContainsKey(e),
                e => play.All<TriangleComponent>().ContainsKey(e),
            };
            for (var k = 0; k < 5; k++)
            {
                var boss = Summon(play);
                Assert.Equal(names[k], play.All<BossComponent>()[boss].displayName);
                Assert.True(kinds[k](boss));
                // Hit points grow by 250 per boss: 250, 500, 750, 1000 and 1250.
                Assert.Equal(250 * (k + 1), play.All<EnemyComponent>()[boss].hitPoints);
                Assert.True(play.Position(boss).Y < 0);
                AwaitShots(play, boss);
                Assert.True(play.Position(boss).Y >= 100);
                Kill(play, boss);
            }
        }

        [Fact]
        public void ABossDeathGivesItsBonusBringsBackTheDefaultMusicAndUnlocksTheNextKinds()
        {
            using var play = Play.Run();
            var boss = Summon(play);
            // The baseline is read after 60 calm frames. The assertion then expects the kill's
            // three frames to add exactly 250 * 100 * 10 = 250000 to it.
            play.Calm(60);
            var score = play.One<ScoreComponent>().score;
            Kill(play, boss);
            Assert.Equal(score + 250 * 100 * 10, play.One<ScoreComponent>().score);
            Assert.Empty(play.All<BossComponent>());

            play.Calm(60);
            Assert.Equal(SoundState.Playing, Game.GetMusic("default").State);
            Assert.NotEqual(SoundState.Playing, Game.GetMusic("boss").State);
            var unlocked = false;
            // Allows up to 600 calm frames for a tulip or daffodil. Calm clears enemies only
            // before each frame, so one made in the frame is still counted.
            for (var i = 0; i < 600 && !unlocked; i++)
            {
                play.Calm(1);
                unlocked = play.All<TulipComponent>().Count + play.All<DaffodilComponent>().Count > 0;
            }
            Assert.True(unlocked);
        }

        [Fact]
        public void TheFifthBossDeathWinsAndPlayAgainStartsFromTheFirstBoss()
        {
            using var play = Play.Run();
            for (var k = 0; k < 5; k++) Kill(play, Summon(play));
            Assert.Single(play.All<VictoryComponent>());
            Assert.Empty(play.All<PlayerComponent>());

            play.Frames(60);
            Assert.Empty(play.All<EnemyComponent>());
            Assert.Contains("GOD IS DEAD. GOD REMAINS DEAD. AND YOU HAVE KILLED HIM.", play.Texts());
            Assert.Contains("PLAY AGAIN", play.Texts());

            // One frame with Z and then two plain frames start the new run. They clear the victory
            // and make a fresh player with three lives and three bombs, and the boss order
            // restarts.
            play.Frames(1, Keys.Z);
            play.Frames(2);
            Assert.Empty(play.All<VictoryComponent>());
            Assert.Single(play.All<PlayerComponent>());
            Assert.Equal(3, play.All<LifeComponent>().Count);
            Assert.Equal(3, play.All<BombComponent>().Count);
            Assert.Equal("GIANT SHRIMP", play.All<BossComponent>()[Summon(play)].displayName);
        }

        [Fact]
        public void DyingWhileGodFiresGivesGameOverAndTryAgainClearsTheBoss()
        {
            using var play = Play.Run();
            for (var k = 0; k < 4; k++) Kill(play, Summon(play));
            var god = Summon(play);
            AwaitShots(play, god);
            // Four deaths, two calm frames apart, leave no player entity.
            for (var i = 0; i < 4; i++)
            {
                play.Send(new KillPlayerMessage());
                play.Calm(2);
            }
            Assert.Empty(play.All<PlayerComponent>());
            // For 120 frames after the game over, God leaves no bullet of its own in any frame.
            for (var i = 0; i < 120; i++)
            {
                play.Calm(1);
                Assert.Equal(0, Shots(play, god));
            }
            Assert.Contains("TRY AGAIN", play.Texts());

            // The single frame with Z at TRY AGAIN is enough to clear the boss and every other
            // enemy.
            play.Frames(1, Keys.Z);
            Assert.Empty(play.All<BossComponent>());
            Assert.Empty(play.All<EnemyComponent>());
        }

        [Fact]
        public void GodFiresItsFanAmongItsFourPatterns()
        {
            using var play = Play.Run();
            for (var k = 0; k < 4; k++) Kill(play, Summon(play));
            var god = Summon(play);
            var fan = false;
            // A fan frame is one where God's bullets, counted right after a calm frame, number one
            // to four and all have speed 100. Up to 3000 frames (50 seconds) are allowed for one.
            for (var i = 0; i < 3000 && !fan; i++)
            {
                play.Calm(1);
                var shots = play.All<BulletComponent>().Values.Where(b => b.owner == god).ToList();
                fan = shots.Count > 0 && shots.Count <= 4 && shots.All(b => b.speed == 100);
            }
            Assert.True(fan);
        }
    }
}
