/*
 * Names a sound effect to play, as a string.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct PlaySoundMessage : IMessage
    {
        public string name;

        public PlaySoundMessage(string name) { this.name = name; }
    }
}
