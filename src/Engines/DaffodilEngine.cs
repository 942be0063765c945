/*
 * Spawns daffodil entities from CreateDaffodilMessage at a random X above the top edge, each with
 * a random speed between 50 and 150. Every frame it then moves each daffodil through
 * UpdatePositionMessage. Unlike the crown, it never stops descending and never fires.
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
	[Reads(typeof(DaffodilComponent))]
	[Writes(typeof(DaffodilComponent))]
	[Receives(typeof(CreateDaffodilMessage))]
	[Sends(typeof(UpdatePositionMessage), typeof(CreateSpriteMessage))]
	public class DaffodilEngine : Engine
	{
		public override void Update(double dt)
		{
			foreach (var message in ReadMessages<CreateDaffodilMessage>())
			{
				var (texture, frames, frameTime) = Game.GetSprite("enemy-daffodil");
				var frameSize = (int)(texture.Width / (float)frames);
				CreateSpriteMessage m;
				m.color = Microsoft.Xna.Framework.Color.White;
				m.entity = message.entity;
				m.texture = texture;
				m.position = new Position2D(RNG.GetInt(frameSize * 4, Game.renderTarget.Width - frameSize * 4), -m.texture.Height * 2);
				m.scale = Vector2.One;
				m.layer = 1;
				m.frame = 0;
				m.frames = frames;
				m.frameTime = frameTime;
				m.render = true;
				SendMessage(m);

				SetComponent(message.entity, new DaffodilComponent(RNG.GetFloat(50f, 150f)));
			}

			foreach (var (daffodil, entity) in ReadComponentsIncludingEntity<DaffodilComponent>())
			{
				// move downward and side to side with sin wave
				var sin = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * daffodil.speed * (float)dt + 1f / entity.ID);
				// The vertical part is always 1 while the sideways part swings between -1 and 1,
				// so Y grows by speed * dt every frame. The 1 / entity.ID term offsets each
				// daffodil's phase.
				var direction = Vector2.UnitY + (Vector2.UnitX * sin);
				UpdatePositionMessage mess;
				mess.entity = entity;
				mess.deltaPosition = direction * daffodil.speed * (float)dt;
				SendMessage(mess);
			}
		}
	}
}
