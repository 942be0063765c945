/*
 * Spawns powerups above the top of the screen when asked and drifts every powerup downward with a
 * sideways wobble. Each request picks a type at random and may reroll Life or Bomb results, which
 * makes those two rarer. Each type is mapped to its sprite through an array indexed by the enum's
 * integer value. This engine only creates and moves powerups; it never removes them.
 */
using System;
using System.Numerics;
using Encompass;
using Shmup.Components;
using Shmup.Messages;

namespace Shmup.Engines
{
    [Reads(typeof(PowerupComponent))]
    [Writes(typeof(PowerupComponent))]
    [Receives(typeof(CreatePowerupMessage))]
    [Sends(
        typeof(CreateSpriteMessage),
        typeof(UpdatePositionMessage))]
    public class PowerupEngine : Engine
    {
        /// <summary>
        /// Built on the first Update and reused afterwards. Its length is the number of PowerupType
        /// values, so every type's integer value must be a valid index.
        /// </summary>
        private string[] powerupSprites;
        public override void Update(double dt)
        {
            if (powerupSprites == null)
            {
                powerupSprites = new string[Enum.GetValues(typeof(PowerupType)).Length];
                powerupSprites[(int)PowerupType.Life] = "lives-powerup";
                powerupSprites[(int)PowerupType.Bullet] = "bullet-powerup";
                powerupSprites[(int)PowerupType.Bomb] = "bomb-powerup";
            }

            foreach (var msg in ReadMessages<CreatePowerupMessage>())
            {
                // A Life result has a 0.75 chance of being rerolled, and any Bomb result,
                // including one that came from that reroll, has a 0.66 chance. A reroll is a fresh
                // uniform draw and can return the same type.
                PowerupType t = (PowerupType)RNG.GetInt(0, Enum.GetValues(typeof(PowerupType)).Length);
                if (t == PowerupType.Life && RNG.GetFloat(0, 1f) <= 0.75f)
                    t = (PowerupType)RNG.GetInt(0, Enum.GetValues(typeof(PowerupType)).Length);
                if (t == PowerupType.Bomb && RNG.GetFloat(0, 1f) <= 0.66f)
                    t = (PowerupType)RNG.GetInt(0, Enum.GetValues(typeof(PowerupType)).Length);


                var (texture, frame, frameTime) = Game.GetSprite(powerupSprites[(int)t]);
                var entity = CreateEntity();


                // Keeps the spawn x at least one frame width in from each side of the screen.
                var width = texture.Width / frame;
                SendMessage(new CreateSpriteMessage
                {
                    color = Microsoft.Xna.Framework.Color.White,
                    entity = entity,
                    frame = 0,
                    frames = frame,
                    frameTime = frameTime,
                    layer = 1,
                    position = new MoonTools.Core.Structs.Position2D(RNG.GetInt(width, Game.renderTarget.Width - width), -texture.Height * 2),
                    render = true,
                    scale = Vector2.One,
                    texture = texture
                });
                var powerup = new PowerupComponent(type: t);
                SetComponent(entity, powerup);
            }

            foreach (var (powerup, entity) in ReadComponentsIncludingEntity<PowerupComponent>())
            {
                // The phase term 1/entity.ID gives each powerup a different offset, so several on
                // screen do not sway in step.
                var sine = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 250 * (float)dt + (1f / entity.ID));
                SendMessage(new UpdatePositionMessage
                {
                    deltaPosition = (Vector2.UnitY + Vector2.UnitX * sine) * (float)dt * 50,
                    entity = entity
                });
            }
        }
    }
}
