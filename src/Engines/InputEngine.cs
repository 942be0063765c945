using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Shmup.Components;
using Shmup.Messages;
using System.Collections.Generic;
using System.Linq;

namespace Shmup.Engines
{
	[Reads(typeof(OptionsComponent))]
	[Sends(typeof(InputMessage))]
	public class InputEngine : Engine
	{
		// Keys and buttons that were down on earlier frames, used to tell held input apart from new presses
		List<Keys> keysHeld = new List<Keys>();
		List<Buttons> buttonsHeld = new List<Buttons>();

		/// <summary>
		/// Sends one message per bound action that is down; held is true when that key or button
		/// was also down on an earlier frame.
		/// </summary>
		public override void Update(double dt)
		{
			KeyboardState kstate = Keyboard.GetState();
			GamePadState bstate = GamePad.GetState(PlayerIndex.One);
			OptionsComponent options = ReadComponent<OptionsComponent>();

			// Drop every stored key or button that is no longer down
			keysHeld = keysHeld.Where(k => kstate.IsKeyDown(k)).ToList();
			buttonsHeld = buttonsHeld.Where(b => bstate.IsButtonDown(b)).ToList();

			// Send a message for each key or button assigned to an action, if that key or button is pressed
			foreach (Action a in options.bindings.Keys)
			{
				Keys key = options.bindings[a].Item1;
				Buttons button = options.bindings[a].Item2;

				if (kstate.IsKeyDown(key) || bstate.IsButtonDown(button))
				{
					// During rebinding no actions fire, but held input is still tracked so the key
					// being bound does not trigger as a fresh press afterward.
					if(!options.rebinding)
					{
						InputMessage message = new InputMessage();
						message.action = a;
						message.held = keysHeld.Any(k => k == key) || buttonsHeld.Any(b => b == button);
						SendMessage(message);
					}

					// Remember the key or button for the next frame, so it can be detected as held
					if (kstate.IsKeyDown(key)){keysHeld.Add(key);}
					if (bstate.IsButtonDown(button)) {buttonsHeld.Add(button);}
				}
			}
		}
	}
}
