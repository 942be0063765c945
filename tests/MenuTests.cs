/*
 * Drives the title and options menus with simulated key presses through Play and checks the menu
 * texts, the chosen entry, volumes, fullscreen, bindings and saved settings. Presses move the
 * cursor once each, and the cursor stops at both ends rather than wrapping. Changes made in the
 * options menu are written to options.xml when leaving it, and a later Play built with
 * freshSettings false reads them back. An options.xml and screenshots written by one test stay in
 * the working folder, and later steps read them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Action = Shmup.Messages.Action;

namespace Shmup.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TitleMenuMovesOncePerPressStopsAtTheEndsAndQuitEndsTheGame()
        {
            using var play = new Play();
            play.Frames(2);
            // The cursor starts on the first entry of PLAY, OPTIONS, QUIT, and Up from there
            // leaves it in place.
            Assert.Equal("PLAY", play.Chosen());

            play.Press(Keys.Up);
            Assert.Equal("PLAY", play.Chosen());
            // Holding Down for twenty frames moves only one step, so movement is per press and not
            // per frame.
            play.Frames(20, Keys.Down);
            Assert.Equal("OPTIONS", play.Chosen());
            // From OPTIONS one Down reaches QUIT and the next two stay there.
            play.Press(Keys.Down, Keys.Down, Keys.Down);
            Assert.Equal("QUIT", play.Chosen());

            play.Press(Keys.Z);
            var timedOut = false;
            // Run blocks until the game exits, which choosing QUIT should cause; the one-shot
            // timer exits it after ten seconds and flags the timeout, so a hang fails the test
            // instead of stalling it.
            using var watchdog = new Timer(_ => { timedOut = true; play.game.Exit(); }, null, 10000, Timeout.Infinite);
            play.game.Run();
            Assert.False(timedOut);
        }

        [Fact]
        public void OptionsChangeVolumesToggleFullscreenRebindAndSaveOnBack()
        {
            using (var play = new Play())
            {
                play.Frames(2);
                // Down then Z opens OPTIONS from the title menu.
                play.Press(Keys.Down, Keys.Z);
                play.Frames(2);
                Assert.Equal(new[] { "OPTIONS", "MUSIC: 3", "SFX: 3", "TOGGLE FULLSCREEN", "REBIND CONTROLS", "BACK" }, play.Texts());
                Assert.Equal("MUSIC: 3", play.Chosen());

                // Nine Rights from 3 would give 12, but the value stops at 10.
                play.Press(Enumerable.Repeat(Keys.Right, 9).ToArray());
                // Four Lefts take SFX from 3 to 0, not -1, and two Rights then give 2.
                play.Press(Keys.Down, Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.Right, Keys.Right);
                Assert.Equal(new[] { "MUSIC: 10", "SFX: 2" }, play.Texts().Skip(1).Take(2));
                // Music volume 10 sets the intro volume to 1.0, a tenth per step.
                Assert.Equal(1f, Game.GetMusic("intro").Volume);

                // Each Z on TOGGLE FULLSCREEN flips the fullscreen flag.
                play.Press(Keys.Down, Keys.Z);
                Assert.True(Game.graphics.IsFullScreen);
                play.Press(Keys.Z);
                Assert.False(Game.graphics.IsFullScreen);

                play.Press(Keys.Down, Keys.Z);
                // Rebinding prompts for one action at a time, Up first, and each key pressed
                // answers the current prompt.
                Assert.Contains("PRESS KEY/BUTTON FOR Up", play.Texts());
                play.Press(Keys.W);
                Assert.Contains("PRESS KEY/BUTTON FOR Down", play.Texts());
                // After the sixth key the menu returns to REBIND CONTROLS.
                play.Press(Keys.S, Keys.A, Keys.D, Keys.J, Keys.K);
                Assert.Contains("REBIND CONTROLS", play.Texts());

                // The new keys drive the menu: S goes down to BACK, K (the new bomb key) goes back.
                play.Press(Keys.Down, Keys.S, Keys.K);
                play.Frames(2);
                Assert.Equal(new[] { "CORPSE REVIVER", "PLAY", "OPTIONS", "QUIT" }, play.Texts());
                // Leaving the options menu saved the new music volume.
                Assert.Equal(10, SaveSettings.Read().musicVolume);

                // The sfx volume reaches the next sound: the shot when a run starts.
                play.Press(Keys.W, Keys.J);
                play.Frames(3, Keys.J);
                // SFX 2 gives the shot sound a volume of 0.2.
                Assert.Equal(0.2f, Game.GetSound("player_shoot").Volume, 3);
            }

            // A later start reads options.xml: the volumes and the new keys are in force.
            using (var play = new Play(freshSettings: false))
            {
                play.Frames(2);
                // S and J, the rebound down and confirm keys, open the options menu again.
                play.Press(Keys.S, Keys.J);
                play.Frames(2);
                Assert.Equal(new[] { "OPTIONS", "MUSIC: 10", "SFX: 2" }, play.Texts().Take(3));
            }
        }

        [Fact]
        public void AnUnknownKeyNameInOptionsLeavesThatActionUnboundAndTheRestWorking()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Starting and stopping a Play once leaves a default options.xml that the next line
            // can edit.
            using (new Play()) { }
            // The Up binding is given a key name that no Keys member has.
            File.WriteAllText("options.xml", File.ReadAllText("options.xml").Replace("<key>Up</key>", "<key>Upward</key>"));

            using var play = new Play(freshSettings: false);
            play.Frames(2);
            // The unknown name leaves Up bound to Keys.None.
            Assert.Equal(Keys.None, play.One<Components.OptionsComponent>().bindings[Action.Up].Item1);
            play.Press(Keys.Down);
            Assert.Equal("OPTIONS", play.Chosen());
        }

        [Fact]
        public void F12SavesOneScreenshotPerPressAtTheScaledGameSize()
        {
            using var play = new Play();
            // Old screenshots are deleted so the counts below start at zero.
            foreach (var old in Directory.GetFiles(".", "*.png")) File.Delete(old);

            // Holding F12 for ten frames saves a single file, and a later press adds exactly one
            // more.
            play.Frames(10, Keys.F12);
            play.Frames(1);
            Assert.Single(Directory.GetFiles(".", "*.png"));
            play.Frames(1, Keys.F12);
            play.Frames(1);
            var shots = Directory.GetFiles(".", "*.png");
            Assert.Equal(2, shots.Length);

            var height = play.game.Window.ClientBounds.Height;
            // The expected size is three quarters of the window height wide and 400/300 of that
            // tall; a window 800 high gives 600 by 800.
            var width = (int)(height * 0.75f);
            using var stream = File.OpenRead(shots[0]);
            var texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(Game.graphics.GraphicsDevice, stream);
            Assert.Equal((width, (int)(width * (400f / 300))), (texture.Width, texture.Height));
        }
    }
}
