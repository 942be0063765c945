/*
 * Spawns knife enemies and drops them straight down the screen. Each CreateKnifeMessage gets a
 * double-size sprite above the top edge, at a random x kept away from the sides, and a
 * KnifeComponent with a random speed of 200 to 400. Every frame each knife is moved down by its
 * speed times dt.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;
using Vector2 = System.Numerics.Vector2;

namespace Shmup.Engines
{
	[Writes(
		typeof(KnifeComponent)
		)]
	[Reads(
		typeof(KnifeComponent),
		typeof(TransformComponent)
	)]
	[Receives(
		typeof(CreateKnifeMessage)
		)]
	[Sends(
		typeof(CreateSpriteMessage),
		typeof(UpdatePositionMessage),
		typeof(CreateBulletMessage)
	)]
	public class KnifeEngine : Engine
	{
		public override void Update(double dt)
		{
			// Create knife entity
			foreach (CreateKnifeMessage message in ReadMessages<CreateKnifeMessage>())
			{
				var (texture, frames, frameTime) = Game.GetSprite("knife");
				int frameWidth = (int)(texture.Width / (float)frames);

				CreateSpriteMessage knifeSprite = new CreateSpriteMessage();
				knifeSprite.color = Color.White;
				knifeSprite.entity = message.entity;
				knifeSprite.texture = texture;
				// A 16-wide frame keeps x between 64 and the render width minus 64; y starts two
				// texture heights above the screen.
				knifeSprite.position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - (frameWidth * 4)), -knifeSprite.texture.Height * 2);
				knifeSprite.scale = Vector2.One * 2;
				knifeSprite.layer = 1;
				knifeSprite.frame = 0;
				knifeSprite.frames = frames;
				knifeSprite.frameTime = frameTime;
				knifeSprite.render = true;
				SendMessage(knifeSprite);

				// Give knife a random speed
				KnifeComponent knife = new KnifeComponent();
				knife.speed = RNG.GetFloat(200, 400);
				SetComponent(message.entity, knife);
			}

			// Movement
			foreach(var (knife, entity) in ReadComponentsIncludingEntity<KnifeComponent>())
			{
				UpdatePositionMessage knifeMoveMessage = new UpdatePositionMessage();
				knifeMoveMessage.entity = entity;
				// A speed of 300 at dt 0.016 moves the knife 4.8 units down this frame.
				knifeMoveMessage.deltaPosition = Vector2.UnitY * (knife.speed * (float)dt);
				SendMessage(knifeMoveMessage);
			}
		}
	}
}
