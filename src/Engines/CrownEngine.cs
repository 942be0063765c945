/*
 * Spawns crown entities from CreateCrownMessage and drives every crown each frame. Each crown
 * sways sideways along a sine, descends until it reaches its own stop height, and on a timer fires
 * a three-bullet spread aimed at the player. The fire timer is stored in the component, so the
 * updated copy has to be written back with SetComponent.
 */
using System;
using System.Numerics;
using Encompass;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;
using MathF = System.MathF;


namespace Shmup.Engines
{
	[Reads(typeof(CrownComponent), typeof(TransformComponent), typeof(PlayerComponent))]
	[Writes(typeof(CrownComponent))]
	[Receives(typeof(CreateCrownMessage))]
	[Sends(typeof(UpdatePositionMessage), typeof(CreateSpriteMessage), typeof(CreateBulletMessage))]
	public class CrownEngine : Engine
	{
		public override void Update(double dt)
		{
			foreach (var message in ReadMessages<CreateCrownMessage>())
			{
				var (texture, frames, frameTime) = Game.GetSprite("crown");
				var frameSize = (int)(texture.Width / (float)frames);
				CreateSpriteMessage m;
				m.color = Microsoft.Xna.Framework.Color.White;
				m.entity = message.entity;
				m.texture = texture;
				// Example: a 64-wide texture with 4 frames gives a 16-wide frame, so X falls
				// between 64 and the width minus 64. Y starts two texture heights above the top
				// edge.
				m.position = new Position2D(RNG.GetInt(frameSize * 4, Game.renderTarget.Width - frameSize * 4), -m.texture.Height * 2);
				m.scale = Vector2.One;
				m.layer = 1;
				m.frame = 0;
				m.frames = frames;
				m.frameTime = frameTime;
				m.render = true;
				SendMessage(m);

				SetComponent(message.entity, new CrownComponent(RNG.GetFloat(50f, 150f), (int)RNG.GetFloat(Game.renderTarget.Height / 11f, Game.renderTarget.Height / 3f), RNG.GetFloat(0.5f, 2f), 0f));
			}

			foreach (var (crown, entity) in ReadComponentsIncludingEntity<CrownComponent>())
			{
				var crownCopy = crown;
				crownCopy.timer += (float)dt;

				// move downward and side to side with sin wave
				var sin = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * crown.speed * (float)dt + 1f / entity.ID);
				// Adding 1 / entity.ID shifts each crown's phase, so separate crowns do not sway
				// in step.
				var direction = Vector2.UnitX * sin;
				var transform = GetComponent<TransformComponent>(entity);
				// Once the crown reaches stopY, only the sideways part of the motion remains.
				if (transform.transform.Position.Y < crown.stopY)
				{
					direction += Vector2.UnitY;
				}
				UpdatePositionMessage mess;
				mess.entity = entity;
				mess.deltaPosition = direction * crown.speed * (float)dt;
				SendMessage(mess);

				// The timer update is written back only inside this branch, so while no player
				// exists the timer does not advance.
				if (SomeComponent<PlayerComponent>())
				{
					var (bulletTexture, bulletFrames, bulletFrameTime) = Game.GetSprite("enemy-bullet");

					// shoot at player
					if (crownCopy.timer >= crownCopy.fireDelay)
					{
						var (_, player) = this.ReadComponentIncludingEntity<PlayerComponent>();
						var shootDir = Vector2.Normalize(GetComponent<TransformComponent>(player).transform.Position - transform.transform.Position);

						// shoot three times
						for (var i = 0; i < 3; i += 1)
						{
							var cantDir = shootDir;
							// For i = 0 the shift is 0, for i = 1 it is +1/3, and for i = 2 it is
							// -1/3. This gives one shot straight and one to either side, each
							// renormalized afterwards.
							cantDir.X += i > 0 ? (i % 2 == 0 ? i - 1 : i) / 3f * (i % 2 == 0 ? -1 : 1) : 0f;

							CreateBulletMessage m;
							m.owner = entity;
							m.damages = Damages.Player;
							m.direction = Vector2.Normalize(cantDir);
							m.position = transform.transform.Position;
							m.speed = 100f;
							m.sprite = bulletTexture;
							m.frames = bulletFrames;
							m.frameTime = bulletFrameTime;
							SendMessage(m);
						}
						crownCopy.timer = 0f;
					}

					// reset the readonly structs
					SetComponent(entity, crownCopy);
				}
			}
		}
	}
}
