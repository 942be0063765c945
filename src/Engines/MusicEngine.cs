/*
 * Plays one music track at a time. The first requested track starts at once, and any later request
 * waits for the next boundary of a fixed interval before replacing the current track.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Encompass;

using Shmup.Messages;
using Shmup.Components;

namespace Shmup.Engines
{
    [Reads(typeof(OptionsComponent))]
    [Receives(typeof(PlayMusicMessage))]
    public class MusicEngine : Engine
    {
        SoundEffectInstance playing;
        SoundEffectInstance upNext;

        float interonset = 0.7058824f;

        float beatTimer;

        public override void Update(double dt)
        {
            OptionsComponent ops = ReadComponent<OptionsComponent>();
            if (SomeMessage<PlayMusicMessage>())
            {
                PlayMusicMessage message = ReadMessage<PlayMusicMessage>();
                if (playing == null)
                {
                    playing = Game.GetMusic(message.name);
                    playing.Play();
                }
                else
                {
                    // A newer request before the boundary overwrites the queued track.
                    upNext = Game.GetMusic(message.name);
                }
            }
            beatTimer += (float)dt;

            if (beatTimer >= interonset)
            {
                beatTimer = 0;
                if (upNext != null)
                {
                    playing.Stop();
                    playing = upNext;
                    upNext = null;
                    playing.Play();
                }
            }
            // A musicVolume of 10 gives full volume 1.0, and 5 gives 0.5.
            playing.Volume = ops.musicVolume / 10f;
        }
    }
}
