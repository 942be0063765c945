/*
 * Names a music track to play, as a string.
 */
using Encompass;

namespace Shmup.Messages
{
    public struct PlayMusicMessage : IMessage
    {
        public string name;

        public PlayMusicMessage(string name) { this.name = name; }
    }
}
