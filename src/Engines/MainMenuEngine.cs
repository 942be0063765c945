/*
 * Runs the title screen whenever no player entity exists or a victory component is present, as
 * long as the options menu is closed. On the first such frame it builds a title entity and three
 * button entities by sending text-creation messages, then returns. On later frames it eases the
 * title toward a bobbing target, pulses the highlighted button and handles menu input. Once a
 * player has been seen, the retry field switches the texts to their game-over forms for every
 * later visit.
 */
using System;
using System.Linq;

using MoonTools.Core.Structs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Encompass;

using Shmup.Messages;
using Shmup.Components;

using Numerics = System.Numerics;
using Action = Shmup.Messages.Action;

namespace Shmup.Engines
{
    [Reads(
        typeof(PlayerComponent),
        typeof(EnemyComponent),
        typeof(TitleComponent),
        typeof(SpriteComponent),
        typeof(TransformComponent),
        typeof(PowerupComponent),
        typeof(BulletComponent),
        typeof(PlayButtonComponent),
        typeof(OptionsButtonComponent),
        typeof(QuitButtonComponent),
        typeof(TextComponent),
        typeof(ScoreComponent),
        typeof(OptionsComponent),
        typeof(VictoryComponent)
        )]
    [Writes(
        typeof(TitleComponent),
        typeof(PlayButtonComponent),
        typeof(OptionsButtonComponent),
        typeof(QuitButtonComponent)
        )]
    [Receives(typeof(InputMessage))]
    [Sends(
        typeof(CreatePlayerMessage),
        typeof(CreateSpriteMessage),
        typeof(CreateTextMessage),
        typeof(UpdatePositionMessage),
        typeof(SetScaleMessage),
        typeof(OpenOptionsMenuMessage)
        )]
    public class MainMenuEngine : Engine
    {
        /// <summary>
        /// Starts false, so the first menu shows the fixed title and PLAY. It becomes true at the
        /// end of Update and nothing here clears it, so later menus show the game-over text and TRY
        /// AGAIN unless a victory component overrides them.
        /// </summary>
        bool retry;
        /// <summary>
        /// Selected button: 0 is play, 1 is options, 2 is quit. It is not reset when the menu is
        /// rebuilt, so the last choice stays highlighted.
        /// </summary>
        int choiceIndex;

        public override void Update(double dt)
        {
            OptionsComponent ops = ReadComponent<OptionsComponent>();
            // The menu runs when there is no player, or when a victory component exists even with
            // a player still present; otherwise control falls through to the retry check at the
            // end.
            if (!SomeComponent<PlayerComponent>() || SomeComponent<VictoryComponent>())
            {

                // While the options menu is open the title neither bobs nor takes input. Choosing
                // options destroys the title entities, so they are rebuilt here once menuOpen is
                // false again.
                if (!ops.menuOpen)
                {
                    #region title card
                    // The title component doubles as the marker that the menu has been built; its
                    // absence triggers creation of all four entities in one frame.
                    if (!SomeComponent<TitleComponent>())
                    {
                        //title
                        Entity title = CreateEntity();
                        SetComponent(title, new TitleComponent());
                        CreateTextMessage t = new CreateTextMessage();
                        t.entity = title;
                        t.text = retry ? Game.GetGameOver() : "CORPSE REVIVER";
                        // The height is measured from the text chosen before the victory override
                        // below, so a victory title is placed by the height of the other text. The
                        // y of height/13 plus text height matches the rest position used by the
                        // bobbing code.
                        t.position = new Position2D(Game.renderTarget.Width / 2f, Game.renderTarget.Height / 13f + Game.bigFont.MeasureString(t.text).Y);
                        if (SomeComponent<VictoryComponent>())
                        {
                            t.text = "GOD IS DEAD. GOD REMAINS DEAD. AND YOU HAVE KILLED HIM.";
                        }
                        t.font = Game.bigFont;
                        SendMessage(t);

                        //play button
                        Entity p = CreateEntity();
                        SetComponent(p, new PlayButtonComponent());
                        // Buttons stack downward from just below screen centre: play one play-text
                        // height below the midpoint, options one options-text height below that,
                        // quit one quit-text height further.
                        Vector2 playSize = Game.bigFont.MeasureString("PLAY");
                        CreateTextMessage playText = new CreateTextMessage
                        {
                            text = retry ? "TRY AGAIN" : "PLAY",
                            entity = p,
                            position = new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 2f + playSize.Y),
                            font = Game.bigFont
                        };
                        // Victory wins over retry here too, so after a win the button reads PLAY
                        // AGAIN.
                        if (SomeComponent<VictoryComponent>())
                        {
                            playText.text = "PLAY AGAIN";
                        }
                        SendMessage(playText);
                        //option button
                        Entity o = CreateEntity();
                        SetComponent(o, new OptionsButtonComponent());
                        Vector2 optionsSize = Game.bigFont.MeasureString("OPTIONS");
                        SendMessage(new CreateTextMessage
                        {
                            entity = o,
                            position = new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 2f + playSize.Y + optionsSize.Y),
                            text = "OPTIONS",
                            font = Game.bigFont
                        });

                        //quit button
                        Entity q = CreateEntity();
                        SetComponent(q, new QuitButtonComponent());
                        Vector2 quitSize = Game.bigFont.MeasureString("QUIT");
                        SendMessage(new CreateTextMessage
                        {
                            text = "QUIT",
                            entity = q,
                            position = new Position2D(Game.renderTarget.Width / 2, Game.renderTarget.Height / 2f + playSize.Y + optionsSize.Y + quitSize.Y),
                            font = Game.bigFont
                        });
                        // Returning leaves the code below, which reads the title's transform and
                        // text and all three buttons, to later frames, so no input is handled on
                        // the frame the menu is built.
                        return;
                    }
                    //bobbing
                    Entity e = ReadComponentIncludingEntity<TitleComponent>().entity;
                    TransformComponent transform = GetComponent<TransformComponent>(e);
                    TextComponent text = GetComponent<TextComponent>(e);

                    Vector2 size = Game.bigFont.MeasureString(text.text);
                    UpdatePositionMessage deltaTitle = new UpdatePositionMessage();
                    deltaTitle.entity = e;
                    // The target y swings ±16 pixels around the rest position at 8 radians per
                    // second; the message carries the gap between target and current position.
                    deltaTitle.deltaPosition = new Position2D(Game.renderTarget.Width / 2, size.Y + MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 8f) * 16f + Game.renderTarget.Height / 13f) - transform.transform.Position;
                    // Scaling the gap by dt moves the title only part of the way each frame,
                    // easing it toward the moving target: a 100-pixel gap with dt 0.016 moves it
                    // 1.6 pixels.
                    deltaTitle.deltaPosition *= (float)dt;
                    SendMessage(deltaTitle);

                    #region title inputs
                    //now we're telling the play button to get bigger if the player is overing on it
                    Entity playID = ReadComponentIncludingEntity<PlayButtonComponent>().entity;
                    Entity optionsID = ReadComponentIncludingEntity<OptionsButtonComponent>().entity;
                    Entity quitID = ReadComponentIncludingEntity<QuitButtonComponent>().entity;

                    // All three scales are reset to one and sent every frame, so only the current
                    // choice is enlarged and a button that loses focus shrinks back at once.
                    SetScaleMessage playScale = new SetScaleMessage();
                    playScale.entity = playID;
                    playScale.scale = Numerics.Vector2.One;

                    SetScaleMessage optionScale = new SetScaleMessage();
                    optionScale.entity = optionsID;
                    optionScale.scale = Numerics.Vector2.One;

                    SetScaleMessage quitScale = new SetScaleMessage();
                    quitScale.entity = quitID;
                    quitScale.scale = Numerics.Vector2.One;

                    // Pulses between 1 and 1.25; for example a sine of 0.5 gives 1.125.
                    float heightScale = MathF.Abs(MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 4f)) * 0.25f + 1;
                    if (choiceIndex == 0)
                    {
                        playScale.scale *= heightScale;
                    }
                    else if (choiceIndex == 1)
                    {
                        optionScale.scale *= heightScale;
                    }
                    else if (choiceIndex == 2)
                    {
                        quitScale.scale *= heightScale;
                    }

                    SendMessage(playScale);
                    SendMessage(optionScale);
                    SendMessage(quitScale);

                    //here we read the input messages from the player like moving up or down, shooting, pausing etc etc. 
                    foreach(InputMessage input in ReadMessages<InputMessage>())
                    {
                        // Held inputs are ignored, so one press moves or selects once.
                        if (input.action == Action.Shoot && !input.held)
                        {
                            //for now this code is going to be long because we need to check everything when you select play needs to cleanse basically everything from the title screen
                            if (choiceIndex == 0)
                            {
                                // Starting a game requests a player, then destroys the menu
                                // entities plus leftover enemies, powerups, bullets, scores and
                                // the victory marker, so a new run begins on an empty field.
                                SendMessage(new CreatePlayerMessage { });
                                //destory enemies
                                foreach(var (enemy, id) in ReadComponentsIncludingEntity<EnemyComponent>())
                                {
                                    Destroy(id);
                                }
                                
                                //title
                                foreach(var (title, id) in ReadComponentsIncludingEntity<TitleComponent>())
                                {
                                    Destroy(id);
                                }

                                //play button
                                foreach(var (play, id) in ReadComponentsIncludingEntity<PlayButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var(option, id) in ReadComponentsIncludingEntity<OptionsButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var (quit, id) in ReadComponentsIncludingEntity<QuitButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var (power, id) in ReadComponentsIncludingEntity<PowerupComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var (bullet, id) in ReadComponentsIncludingEntity<BulletComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var (score, id) in ReadComponentsIncludingEntity<ScoreComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach(var (victory, id) in ReadComponentsIncludingEntity<VictoryComponent>())
                                {
                                    Destroy(id);
                                }
                            }
                            else if(choiceIndex == 1)
                            {
                                //title
                                foreach (var (title, id) in ReadComponentsIncludingEntity<TitleComponent>())
                                {
                                    Destroy(id);
                                }

                                //play button
                                foreach (var (play, id) in ReadComponentsIncludingEntity<PlayButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach (var (option, id) in ReadComponentsIncludingEntity<OptionsButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                foreach (var (quit, id) in ReadComponentsIncludingEntity<QuitButtonComponent>())
                                {
                                    Destroy(id);
                                }

                                // Only the title and buttons are removed; the missing title makes
                                // the menu rebuild after the options menu closes.
                                SendMessage(new OpenOptionsMenuMessage { });
                            }
                            else if (choiceIndex == 2)
                            {
                                Game.game.Exit();
                            }
                        }
                        else if (input.action == Action.Up && !input.held)
                        {
                            choiceIndex--;
                        }
                        else if(input.action == Action.Down && !input.held)
                        {
                            choiceIndex++;
                        }

                        // Clamping after every message keeps repeated presses past either end
                        // inside 0..2, so Up on play stays on play.
                        if (choiceIndex > 2)
                        {
                            choiceIndex = 2;
                        }
                        else if (choiceIndex < 0)
                        {
                            choiceIndex = 0;
                        }
                    }
                    // Returning skips the retry check, so retry only changes on frames where the
                    // menu code did not run.
                    return;
                    #endregion
                    #endregion
                }
            }

            //this is an edge case for making it to the main menu after dying
            if (!retry && SomeComponent<PlayerComponent>())
            {
                retry = true;
            }
        }
    }
}
