/*
 * Checks what a first start produces: default options saved to disk, the intro music playing, and
 * the title menu drawn on the render target. A second test writes a sprite definition into the
 * Content folder and starts the game under the de-DE culture, where the decimal separator is a
 * comma. It checks that the frame time is still read as 0.25, then restores the culture and
 * deletes the file.
 */
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Shmup.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartWritesDefaultsPlaysIntroAndDrawsTitleMenu()
        {
            using var play = new Play();
            play.Frames(5);

            var options = SaveSettings.Read();
            // The defaults saved on first start are music 3, sfx 3 and six bindings.
            Assert.Equal(3, options.musicVolume);
            Assert.Equal(3, options.sfxVolume);
            Assert.Equal(6, options.bindings.Count);
            Assert.Equal(SoundState.Playing, Game.GetMusic("intro").State);
            Assert.Equal(new[] { "CORPSE REVIVER", "PLAY", "OPTIONS", "QUIT" }, play.Texts());
            // The white letters of the title, and of the three buttons, on the render target.
            Assert.True(Play.Pixels(Color.White, new Rectangle(0, 20, 300, 60)) > 100);
            Assert.True(Play.Pixels(Color.White, new Rectangle(0, 200, 300, 100)) > 200);
        }

        [Fact]
        public void ASpriteXmlFrameTimeReadsTheSameUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            var xml = Path.Join(System.AppContext.BaseDirectory, "Content/sprites/player.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(xml));
            // The frame time is written with a dot as the decimal separator.
            File.WriteAllText(xml, "<sprite><frames>1</frames><frametime>0.25</frametime></sprite>");
            try
            {
                // de-DE uses a comma for decimals, so a parse that follows the current culture
                // would not read 0.25 from this file.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                using var play = new Play();
                Assert.Equal(0.25f, Game.GetSprite("player").frameTime);
            }
            finally
            {
                // The culture is restored and the sprite file removed even when the assertion
                // fails.
                CultureInfo.CurrentCulture = culture;
                File.Delete(xml);
            }
        }
    }
}
