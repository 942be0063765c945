/*
 * Writes a set of options with SaveSettings.Write and reads them back with SaveSettings.Read. Both
 * run inside a new temporary folder set as the working directory, so the file they share is
 * written fresh there. Volumes and bindings come back equal, and the menu flags read back as
 * false.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Shmup.Components;
using Xunit;
using Action = Shmup.Messages.Action;

namespace Shmup.Tests
{
    public class SaveSettingsTests
    {
        [Fact]
        public void WriteThenReadGivesBackVolumesAndBindings()
        {
            var old = Directory.GetCurrentDirectory();
            // The working directory is changed to a new temporary folder, so the write does not
            // touch an options.xml used by other tests.
            var folder = Directory.CreateTempSubdirectory().FullName;
            Directory.SetCurrentDirectory(folder);
            try
            {
                var options = new OptionsComponent
                {
                    musicVolume = 7,
                    sfxVolume = 0,
                    bindings = new Dictionary<Action, (Keys, Buttons)>
                    {
                        {Action.Up, (Keys.W, Buttons.DPadUp)},
                        {Action.Down, (Keys.S, Buttons.DPadDown)},
                        {Action.Shoot, (Keys.Space, Buttons.RightTrigger)},
                    },
                };
                SaveSettings.Write(options);

                var read = SaveSettings.Read();

                Assert.Equal(7, read.musicVolume);
                Assert.Equal(0, read.sfxVolume);
                // The dictionaries are compared entry by entry, key and gamepad button alike, so
                // all three bindings must round-trip.
                Assert.Equal(options.bindings, read.bindings);
                // The menu state flags are read back false.
                Assert.False(read.menuOpen);
                Assert.False(read.rebinding);
            }
            finally
            {
                // The previous working directory is restored even when an assertion fails.
                Directory.SetCurrentDirectory(old);
            }
        }
    }
}
