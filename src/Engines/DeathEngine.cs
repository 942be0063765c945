/*
 * Spawns the death entity and runs its pattern. It descends to a third of the screen height, then
 * sways around the horizontal center and fires rings of bullets toward the player at random
 * intervals. Fire timing is kept in engine fields, so it persists across frames and is shared by
 * any DeathComponent. Only one DeathComponent is read per frame.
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
	[Reads(typeof(DeathComponent), typeof(TransformComponent), typeof(PlayerComponent))]
	[Writes(typeof(DeathComponent))]
	[Receives(typeof(CreateDeathMessage))]
	[Sends(typeof(CreateSpriteMessage), typeof(UpdatePositionMessage), typeof(CreateBulletMessage), typeof(SetPositionMessage))]
	public class DeathEngine : Engine
	{
		private float minFireTime = 0.5f;
		private float maxFireTime = 1.5f;
		private float fireTime = 2f;
		/// <summary>
		/// Starts above fireTime, so the first ring fires on the first frame of the sway phase in
		/// which a player exists.
		/// </summary>
		private float fireTimer = 5f;
		private int minRadius = 8;
		private int maxRadius = 32;

		public override void Update(double dt)
		{
			if (SomeMessage<CreateDeathMessage>())
			{
				// Only one creation message is handled per frame.
				var message = ReadMessage<CreateDeathMessage>();
				var (texture, frames, frameTime) = Game.GetSprite("death");
				CreateSpriteMessage m;
				m.color = Microsoft.Xna.Framework.Color.White;
				m.entity = message.entity;
				m.frame = 0;
				m.frames = frames;
				m.frameTime = frameTime;
				m.layer = 1;
				m.position = new Position2D(Game.renderTarget.Width / 2, -texture.Height);
				m.render = true;
				m.scale = Vector2.One;
				m.texture = texture;
				SendMessage(m);

				SetComponent(message.entity, new DeathComponent());
			}

			if (!SomeComponent<DeathComponent>())
			{
				return;
			}

			var (_, death) = this.ReadComponentIncludingEntity<DeathComponent>();
			var t = GetComponent<TransformComponent>(death);

			fireTimer += (float)dt;

			if (t.transform.Position.Y < Game.renderTarget.Height / 3)
			{
				// move down
				UpdatePositionMessage m;
				m.entity = death;
				m.deltaPosition = Vector2.UnitY * 150 * (float)dt;
				SendMessage(m);
			}
			else
			{
				// go side to side
				float s = Game.renderTarget.Width / 2 + MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * 100 * (float)dt) * 100;
				// The target X moves along a sine around the center with an amplitude of 100. The
				// entity steers toward it at 50 units per second instead of jumping there.
				var sinPos = new Position2D(s, t.transform.Position.Y);
				UpdatePositionMessage m;
				m.entity = death;
				m.deltaPosition = Vector2.Normalize(sinPos - t.transform.Position) * 50 * (float)dt;
				SendMessage(m);

				if (SomeComponent<PlayerComponent>())
				{
					// shoot in a ring that follows the player
					if (fireTimer >= fireTime)
					{
						var (_, p) = ReadComponentIncludingEntity<PlayerComponent>();
						var playerT = GetComponent<TransformComponent>(p);

						// Each volley picks the next interval, between 0.5 and 1.5 seconds.
						fireTime = RNG.GetFloat(minFireTime, maxFireTime);
						fireTimer = 0;

						var (texture, frames, frameTime) = Game.GetSprite("enemy-bullet");

						var shootDir = playerT.transform.Position - t.transform.Position;

						var radius = RNG.GetInt(minRadius, maxRadius);
						// radius / 2 is integer division, so the ring holds about radius / 2
						// bullets. Radius 8 gives a step of π/2 and four bullets, and radius 32
						// gives sixteen.
						var point = 2 * MathF.PI / (radius / 2);
						var start = 0f;
						while (start < 2 * MathF.PI)
						{
							var x = radius * MathF.Cos(start);
							var y = radius * MathF.Sin(start);

							CreateBulletMessage bm;
							bm.owner = death;
							bm.damages = Damages.Player;
							// Every bullet shares one direction, so the ring keeps its shape as it
							// travels toward where the player stood when it was fired.
							bm.direction = Vector2.Normalize(shootDir);
							bm.position = t.transform.Position + new Position2D(x, y);
							bm.speed = 150f;
							bm.sprite = texture;
							bm.frames = frames;
							bm.frameTime = frameTime;
							SendMessage(bm);

							start += point;
						}
					}
				}
			}
		}
	}
}
