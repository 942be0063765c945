/*
 * Spawns fish enemies and moves them each frame. A CreateFishMessage carries an entity that
 * already exists; the engine sends that entity a sprite placed above the top edge and gives it a
 * FishComponent with a random speed of 50 to 150. Every frame, each fish is sent a position change
 * that drifts down while swaying sideways, plus a scale that mirrors it toward its horizontal
 * direction.
 */
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;
using System;
using System.Numerics;
using Vector2 = System.Numerics.Vector2;

namespace Shmup.Engines
{
	[Writes(typeof(FishComponent))]
	[Reads(
		typeof(FishComponent),
		typeof(TransformComponent)
	)]
	[Receives(
		typeof(CreateFishMessage)
		)]
	[Sends(
		typeof(CreateSpriteMessage),
		typeof(CreateBulletMessage),
		typeof(UpdatePositionMessage),
		typeof(SetScaleMessage)
	)]
	public class FishEngine : Engine
	{
		public override void Update(double dt)
		{
			// Create fish entity, give it sprite, and set roaming speed
			foreach (CreateFishMessage message in ReadMessages<CreateFishMessage>())
			{
				var (texture, frames, frameTime) = Game.GetSprite("fish");
				// Width of one animation frame, taken as the texture width divided by its frame
				// count; a 64-wide texture with 4 frames gives 16.
				int frameWidth = (int)(texture.Width / (float)frames);

				CreateSpriteMessage fishSprite = new CreateSpriteMessage();
				fishSprite.color = Color.White;
				fishSprite.entity = message.entity;
				fishSprite.texture = texture;
				// X is random between four frame widths from each side, and Y is two texture
				// heights above the top edge, so the fish enters from off screen.
				fishSprite.position = new Position2D(RNG.GetInt(frameWidth * 4, Game.renderTarget.Width - (frameWidth * 4)), -fishSprite.texture.Height * 2);
				fishSprite.scale = Vector2.One;
				fishSprite.layer = 1;
				fishSprite.frame = 0;
				fishSprite.frames = frames;
				fishSprite.frameTime = frameTime;
				fishSprite.render = true;
				SendMessage(fishSprite);

				FishComponent fish = new FishComponent();
				fish.speed = RNG.GetFloat(50, 150);
				SetComponent(message.entity, fish);
			}

			// Move fish
			foreach(var (fish, entity) in ReadComponentsIncludingEntity<FishComponent>())
			{
				TransformComponent transform = GetComponent<TransformComponent>(entity);
				
				// Fish moves in a slight sinewave pattern, flipped 90 degrees
				float speedMod = MathF.Sin((float)Game.gameTime.TotalGameTime.TotalSeconds * fish.speed * (float)dt + (1f / entity.ID));
				UpdatePositionMessage fishMoveMessage = new UpdatePositionMessage();
				fishMoveMessage.entity = entity;
				// Down by one unit plus sideways by the sine value, all scaled by speed times dt;
				// at speed 100, dt 0.016 and sine 0.5 this is (0.8, 1.6).
				fishMoveMessage.deltaPosition = (Vector2.UnitY + (Vector2.UnitX * speedMod)) * (fish.speed * (float)dt);
				SendMessage(fishMoveMessage);

				SetScaleMessage fishScaleMessage = new SetScaleMessage();
				fishScaleMessage.entity = entity;
				// A leftward step gives scale -1, which mirrors the sprite.
				fishScaleMessage.scale = Vector2.One * MathF.Sign(fishMoveMessage.deltaPosition.X);
				SendMessage(fishScaleMessage);
			}
		}
	}
}
