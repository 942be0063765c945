/*
 * Options state: menu-open and rebinding flags, integer music and sfx volumes, and a map from each
 * Action to a key and button pair.
 */
using System.Collections.Generic;
using Encompass;
using Microsoft.Xna.Framework.Input;
using Shmup.Messages;

namespace Shmup.Components
{
    public struct OptionsComponent : IComponent
    {
        public bool menuOpen;
        public int musicVolume;
        public int sfxVolume;
        public bool rebinding;
        /// <summary>
        /// Dictionary is a reference type, so every copy of this struct shares the same map.
        /// </summary>
        public Dictionary<Action, (Keys, Buttons)> bindings;
    }
}
