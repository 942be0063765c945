/*
 * Runs the options menu as a per-frame state machine kept on the single OptionsComponent. An
 * OpenOptionsMenuMessage creates the title and five button text entities and sets menuOpen. On
 * later frames, input messages move a selection index over those buttons, change music and sfx
 * volume, toggle fullscreen, start control rebinding or close the menu. While rebinding is set,
 * menu input is ignored and raw keyboard and gamepad state is polled to assign a key or button to
 * each action in turn. Every open frame then clamps the values, pulses the selected button's scale
 * and refreshes the labels, and the component is written back at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Encompass;
using MoonTools.Core.Structs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Shmup.Messages;
using Shmup.Components;
using Vector2 = System.Numerics.Vector2;
using Action = Shmup.Messages.Action;

namespace Shmup.Engines
{
    [Reads(typeof(OptionsComponent), typeof(TextComponent),
    typeof(BackButtonComponent), typeof(MusicVolumeButtonComponent),
    typeof(SfxVolumeButtonComponent), typeof(ControlsButtonComponent),
    typeof(FullscreenButtonComponent))]
    [Writes(typeof(OptionsComponent), typeof(BackButtonComponent),
    typeof(MusicVolumeButtonComponent), typeof(SfxVolumeButtonComponent),
    typeof(ControlsButtonComponent), typeof(FullscreenButtonComponent))]
    [Receives(typeof(OpenOptionsMenuMessage), typeof(InputMessage))]
    [Sends(typeof(CreateTextMessage), typeof(UpdateTextMessage),
    typeof(SetScaleMessage))]
    public class OptionsMenuEngine : Engine
    {
        /// <summary>
        /// Keys already down when rebinding began or when the previous action was bound. A press
        /// counts as a new binding only if it is absent from this list, so one held key cannot fill
        /// several actions.
        /// </summary>
        List<Keys> keysHeld = new List<Keys>();
        /// <summary>
        /// Gamepad counterpart of keysHeld, polled from player one only.
        /// </summary>
        List<Buttons> buttonsHeld = new List<Buttons>();
        /// <summary>
        /// Multiplier on each measured label height when stacking the buttons; for example, a
        /// 40-pixel label advances the next row by 60 pixels.
        /// </summary>
        float spacing = 1.5f;
        /// <summary>
        /// Selected row: 0 music, 1 sfx, 2 fullscreen, 3 rebind controls, 4 back. This order
        /// matches the highlight switch below and the layout built on open.
        /// </summary>
        private int choiceIndex = 0;
        /// <summary>
        /// Position in options.bindings.Keys of the action still waiting for a new key or button
        /// during rebinding.
        /// </summary>
        private int actionIndex = 0;
        public override void Update(double dt)
        {
            // Reads the single options entity; all menu state except the two index fields lives on
            // it.
            var (options, entity) = ReadComponentIncludingEntity<OptionsComponent>();
            if (options.menuOpen)
            {
                //navigate
                if (!options.rebinding)
                {
                    foreach (var message in ReadMessages<InputMessage>())
                    {
                        //just one input per press!
                        if (message.held)
                        {
                            continue;
                        }
                        if (message.action == Action.Down)
                        {
                            // Not clamped here. Several presses in one frame can push the index
                            // past 4 or below 0 until the clamp after the loop, so a later message
                            // in that frame may match no row.
                            choiceIndex += 1;
                        }
                        else if (message.action == Action.Up)
                        {
                            choiceIndex -= 1;
                        }
                        //change options
                        else if (message.action == Action.Right)
                        {
                            if (choiceIndex == 0)
                            {
                                // Volume may leave 0–10 here and is clamped after input handling;
                                // Left and Right do nothing on rows 2–4.
                                options.musicVolume += 1;
                            }
                            else if (choiceIndex == 1)
                            {
                                options.sfxVolume += 1;
                            }
                        }
                        else if (message.action == Action.Left)
                        {
                            if (choiceIndex == 0)
                            {
                                options.musicVolume -= 1;
                            }
                            else if (choiceIndex == 1)
                            {
                                options.sfxVolume -= 1;
                            }
                        }
                        //select options
                        else if (choiceIndex == 4 && (message.action == Action.Shoot || message.action == Action.Bomb))
                        {
                            // Back accepts either Shoot or Bomb. Closing destroys every entity
                            // with a TextComponent, not only the menu's, and saves the settings;
                            // any remaining messages in this frame's loop are still processed.
                            options.menuOpen = false;
                            foreach (var (text, optionsText) in ReadComponentsIncludingEntity<TextComponent>())
                            {
                                Destroy(optionsText);
                            }

                            SaveSettings.Write(options);
                        }
                        else if (choiceIndex == 3 && message.action == Action.Shoot)
                        {
                            // Starts rebinding from the first action and marks everything
                            // currently down as held, so the Shoot press that chose this row is
                            // not taken as the first binding.
                            options.rebinding = true;
                            actionIndex = 0;
                            keysHeld = keysHeld.Union(Keyboard.GetState().GetPressedKeys()).ToList();
                            buttonsHeld = buttonsHeld.Union(((Buttons[])Enum.GetValues(typeof(Buttons))).Where(b => GamePad.GetState(PlayerIndex.One).IsButtonDown(b))).ToList();
                        }
                        else if (choiceIndex == 2 && message.action == Action.Shoot)
                        {
                            // When the toggle lands in windowed mode, the back buffer is reset to
                            // 1280x720 and applied.
                            Game.graphics.ToggleFullScreen();
                            if (!Game.graphics.IsFullScreen)
                            {
                                Game.graphics.PreferredBackBufferWidth = 1280;
                                Game.graphics.PreferredBackBufferHeight = 720;
                                Game.graphics.ApplyChanges();
                            }
                        }
                    }
                }
                else
                {
                    // The rebinding branch polls the devices directly instead of reading
                    // InputMessage, because it needs the actual key or button that was pressed.
                    var kstate = Keyboard.GetState();
                    var pressedKeys = kstate.GetPressedKeys();
                    var bstate = GamePad.GetState(PlayerIndex.One);
                    var pressedButtons = ((Buttons[])Enum.GetValues(typeof(Buttons))).Where(b => bstate.IsButtonDown(b));
                    // Drops released inputs from the held lists, so a key becomes usable again
                    // once it is let go and pressed anew.
                    keysHeld = keysHeld.Where(k => kstate.IsKeyDown(k)).ToList();
                    buttonsHeld = buttonsHeld.Where(b => bstate.IsButtonDown(b)).ToList();

                    // Actions are bound in the enumeration order of the dictionary's keys.
                    // actionIndex is below the count here, because rebinding is switched off as
                    // soon as the index reaches it.
                    var action = options.bindings.Keys.ElementAt(actionIndex);
                    var (boundKey, boundButton) = options.bindings[action];

                    var (_, rebindButtonEntity) = ReadComponentIncludingEntity<ControlsButtonComponent>();
                    // The controls button shows the prompt for the pending action every frame
                    // until rebinding ends.
                    SendMessage(new UpdateTextMessage(rebindButtonEntity, $"PRESS KEY/BUTTON FOR {action.ToString()}"));

                    // Only the first reported key, or the first button, is tested, and the
                    // keyboard wins when both are new. A new key replaces only the key half of the
                    // pair and keeps the button, and the reverse holds for a button. Everything
                    // currently pressed then joins the held lists, so the same press cannot bind
                    // the next action.
                    if (pressedKeys.Count() > 0 && keysHeld.Contains(pressedKeys.First()) == false)
                    {
                        options.bindings[action] = (pressedKeys.First(), boundButton);
                        actionIndex++;
                        keysHeld = keysHeld.Union(pressedKeys).ToList();
                        buttonsHeld = buttonsHeld.Union(pressedButtons).ToList();
                    }
                    else if (pressedButtons.Count() > 0 && buttonsHeld.Contains(pressedButtons.First()) == false)
                    {
                        options.bindings[action] = (boundKey, pressedButtons.First());
                        actionIndex++;
                        keysHeld = keysHeld.Union(pressedKeys).ToList();
                        buttonsHeld = buttonsHeld.Union(pressedButtons).ToList();
                    }

                    // Once the last action is bound, menu navigation resumes on the next frame.
                    if (actionIndex >= options.bindings.Keys.Count)
                    {
                        options.rebinding = false;
                    }
                }

                // Clamping after input undoes out-of-range steps from either branch; for example,
                // Left at music 0 gives -1, which is stored as 0.
                options.sfxVolume = Math.Clamp(options.sfxVolume, 0, 10);
                options.musicVolume = Math.Clamp(options.musicVolume, 0, 10);
                choiceIndex = Math.Clamp(choiceIndex, 0, 4);

                var (_, musicButtonEntity) = ReadComponentIncludingEntity<MusicVolumeButtonComponent>();
                var (_, sfxButtonEntity) = ReadComponentIncludingEntity<SfxVolumeButtonComponent>();
                var (_, controlsButtonEntity) = ReadComponentIncludingEntity<ControlsButtonComponent>();
                var (_, backButtonEntity) = ReadComponentIncludingEntity<BackButtonComponent>();
                var (_, fullscreenButtonEntity) = ReadComponentIncludingEntity<FullscreenButtonComponent>();

                // Pulse factor between 1 and 1.25, repeating every π/4 s (about 0.79 s); for
                // example, at 0.2 s, |sin(0.8)| ≈ 0.717 gives about 1.18.
                var scaleUp = MathF.Abs(MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 4)) * 0.25f + 1;

                // Resets every button to normal size, then sends a second scale message for the
                // selected one so that only it is enlarged.
                SendMessage(new SetScaleMessage(musicButtonEntity, Vector2.One));
                SendMessage(new SetScaleMessage(sfxButtonEntity, Vector2.One));
                SendMessage(new SetScaleMessage(controlsButtonEntity, Vector2.One));
                SendMessage(new SetScaleMessage(backButtonEntity, Vector2.One));
                SendMessage(new SetScaleMessage(fullscreenButtonEntity, Vector2.One));

                switch (choiceIndex)
                {
                    case 0:
                        SendMessage(new SetScaleMessage(musicButtonEntity, Vector2.One * scaleUp));
                        break;
                    case 1:
                        SendMessage(new SetScaleMessage(sfxButtonEntity, Vector2.One * scaleUp));
                        break;
                    case 2:
                        SendMessage(new SetScaleMessage(fullscreenButtonEntity, Vector2.One * scaleUp));
                        break;
                    case 3:
                        SendMessage(new SetScaleMessage(controlsButtonEntity, Vector2.One * scaleUp));
                        break;
                    case 4:
                        SendMessage(new SetScaleMessage(backButtonEntity, Vector2.One * scaleUp));
                        break;
                }

                SendMessage(new UpdateTextMessage(musicButtonEntity, $"MUSIC: {options.musicVolume}"));
                SendMessage(new UpdateTextMessage(sfxButtonEntity, $"SFX: {options.sfxVolume}"));
                // Restores the label every frame once rebinding ends; while it runs, the prompt
                // sent above stays.
                if (!options.rebinding) SendMessage(new UpdateTextMessage(controlsButtonEntity, $"REBIND CONTROLS"));


            }

            // Checked after the open-menu block, so on the frame the menu opens no input is
            // handled, and the buttons are first scaled and relabelled on the next frame.
            if (SomeMessage<OpenOptionsMenuMessage>())
            {
                var newEntity = CreateEntity();
                options.menuOpen = true;

                // The title sits at one eleventh of the render height, centred horizontally.
                SendMessage(new CreateTextMessage(newEntity, Game.bigFont, "OPTIONS", new Position2D(Game.renderTarget.Width / 2f, Game.renderTarget.Height / 11f)));

                var musicButton = CreateEntity();
                SetComponent(musicButton, new MusicVolumeButtonComponent());
                // Each button's y is height/5 plus the running sum of spaced label heights up to
                // and including its own, so the rows stack downward in choiceIndex order except
                // that fullscreen sits third. Heights are measured with bigFont although the
                // buttons draw in smallFont.
                var musicSize = Game.bigFont.MeasureString("MUSIC: ") * spacing;
                SendMessage(new CreateTextMessage(musicButton, Game.smallFont, $"MUSIC: {options.musicVolume}", new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 5f + musicSize.Y)));

                var sfxButton = CreateEntity();
                SetComponent(sfxButton, new SfxVolumeButtonComponent());
                var sfxSize = Game.bigFont.MeasureString("SFX: ") * spacing;
                SendMessage(new CreateTextMessage(sfxButton, Game.smallFont, $"SFX: {options.sfxVolume}", new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 5f + musicSize.Y + sfxSize.Y)));

                var fsButton = CreateEntity();
                SetComponent(fsButton, new FullscreenButtonComponent());
                var fullscreenSize = Game.bigFont.MeasureString("TOGGLE FULLSCREEN") * spacing;
                SendMessage(new CreateTextMessage(fsButton, Game.smallFont, $"TOGGLE FULLSCREEN", new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 5f + musicSize.Y + sfxSize.Y + fullscreenSize.Y)));

                var controlsButton = CreateEntity();
                SetComponent(controlsButton, new ControlsButtonComponent());
                var controlsSize = Game.bigFont.MeasureString("CONTROLS") * spacing;
                SendMessage(new CreateTextMessage(controlsButton, Game.smallFont, $"REBIND CONTROLS", new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 5f + musicSize.Y + sfxSize.Y + fullscreenSize.Y + controlsSize.Y)));

                var backButton = CreateEntity();
                SetComponent(backButton, new BackButtonComponent());
                var backSize = Game.bigFont.MeasureString("BACK") * spacing;
                SendMessage(new CreateTextMessage(backButton, Game.smallFont, $"BACK", new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 5f + musicSize.Y + sfxSize.Y + fullscreenSize.Y + controlsSize.Y + backSize.Y)));

                //cache indices
                choiceIndex = 0;
            }

            // Writes the options back every frame, whether the menu is open or not, so the flags,
            // volumes and bindings changed above are stored.
            SetComponent(entity, options);
        }
    }
}
