/*
 * Spawns and drives tulip enemies. Each CreateTulipMessage requests a sprite at a random x, kept
 * four frame widths from each edge and two sprite heights above the top. It also attaches a
 * TulipComponent with a random speed, stop y and fire delay. Every update, each tulip sways
 * sideways along a sine wave and moves down while it is above its stop y. It fires one bullet
 * straight down each time its timer reaches its fire delay, and the updated timer is written back
 * at the end.
 */
using Encompass;
using System;
using Shmup.Components;
using Shmup.Messages;
using MoonTools.Core.Structs;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Engines
{
    [Receives(typeof(CreateTulipMessage))]
    [Reads(typeof(TulipComponent))]
    [Reads(typeof(TransformComponent))]
    [Sends(typeof(UpdatePositionMessage))]
    [Sends(typeof(CreateSpriteMessage))]
    [Sends(typeof(CreateBulletMessage))]
    [Writes(typeof(TulipComponent))]
    public class TulipEngine : Engine
    {
        public override void Update(double dt)
        {
            foreach (CreateTulipMessage createMessage in ReadMessages<CreateTulipMessage>())
            {
                var (sprite, frames, frameTime) = Game.GetSprite("enemy-tulip");
                // Texture width divided by frame count (for example 64 / 4 = 16), used for the
                // horizontal margin.
                var frameWidth = (int)(sprite.Width / (float)frames);
                var spriteMessage = new CreateSpriteMessage
                {
                    color = Microsoft.Xna.Framework.Color.White,
                    entity = createMessage.entity,
                    texture = sprite,
                    position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - frameWidth * 4), -sprite.Height * 2),
                    scale = System.Numerics.Vector2.One,
                    layer = 1,
                    frame = 0,
                    frames = frames,
                    frameTime = frameTime,
                    render = true
                };

                SendMessage(spriteMessage);

                // Speed from 50 to 100, stop y between one eleventh and one third of the render
                // height, fire delay between 0.5 and 2, and a timer starting at 0.
                var comp = new TulipComponent(RNG.GetFloat(50, 100), (int)RNG.GetFloat(Game.renderTarget.Height / 11f, Game.renderTarget.Height / 3f), RNG.GetFloat(0.5f, 2f), 0);
                SetComponent(createMessage.entity, comp);
            }

            foreach (var (comp, entity) in ReadComponentsIncludingEntity<TulipComponent>())
            {
                // This is a copy; changes to it take effect only through the SetComponent at the
                // end of the loop.
                TulipComponent tulipComp = comp;
                tulipComp.timer += (float)dt;

                // The sideways factor is the sine of total game time × speed × dt, plus 1 /
                // entity.ID to shift the phase between tulips. The result lies between -1 and 1.
                float x = MathF.Sin(((float)Game.gameTime.TotalGameTime.TotalSeconds * comp.speed * (float)dt) + (1f / entity.ID));
                System.Numerics.Vector2 dir = System.Numerics.Vector2.UnitX * x;

                // move down to stop y, then start moving to the sides instead
                var eTransform = GetComponent<TransformComponent>(entity);
                // While y is above stopY, down is added to the motion; below it, only the sideways
                // motion remains.
                if (eTransform.transform.Position.Y < comp.stopY)
                {
                    dir += System.Numerics.Vector2.UnitY;
                }

                // The direction is scaled by speed and dt without being normalised. While
                // descending with x = 1, its length is about 1.41 times the speed.
                var updateMessage = new UpdatePositionMessage()
                {
                    entity = entity,
                    deltaPosition = dir * comp.speed * (float)dt
                };

                SendMessage(updateMessage);


                var (bulletSprite, frames, frameTime) = Game.GetSprite("enemy-bullet");
                // Fires straight down from the tulip's position and resets the timer to zero,
                // discarding any overshoot.
                if (tulipComp.timer >= tulipComp.fireDelay)
                {
                    tulipComp.timer = 0;
                    var createBulletMessage = new CreateBulletMessage()
                    {
                        owner = entity,
                        damages = Damages.Player,
                        direction = System.Numerics.Vector2.UnitY,
                        frames = frames,
                        frameTime = frameTime,
                        position = eTransform.transform.Position,
                        speed = 100,
                        sprite = bulletSprite
                    };

                    SendMessage(createBulletMessage);
                }

                // Writes back the advanced or reset timer.
                SetComponent(entity, tulipComp);
            }
        }
    }
}
