/*
 * Makes sprites blink for a set time after a FlickerMessage, and turns off the player's collider
 * while it blinks. Messages are handled first. A new flicker gets a FlickerComponent and an
 * immediate hidden-sprite update. A message for an entity already flickering adds its time into a
 * local dictionary. The second loop counts each flicker down by dt, using the summed time where
 * one exists, and toggles visibility every frame. Once the time runs out it removes the component
 * and restores rendering and, for the player, collisions.
 */
using Encompass;
using Shmup.Components;
using Shmup.Messages;
using System.Collections.Generic;

namespace Shmup.Engines
{
	[Writes(typeof(FlickerComponent))]
	[Reads(
		typeof(FlickerComponent),
		typeof(SpriteComponent),
		typeof(ShapeComponent),
		typeof(PlayerComponent)
	)]
	[Receives(
		typeof(FlickerMessage)
		)]
	[Sends(
		typeof(UpdateSpriteMessage),
		typeof(UpdateShapeMessage)
	)]
	public class FlickerEngine : Engine
	{
		public override void Update(double dt)
		{
			// Summed times for entities that were already flickering, so several messages for one
			// entity in the same frame all add up. The second loop reads these in place of the
			// stored component time.
			Dictionary<Entity, FlickerComponent> resetFlickerComponents = new Dictionary<Entity, FlickerComponent>();

			// Start flickering entity, or add to flicker time if already flickering
			foreach (FlickerMessage message in ReadMessages<FlickerMessage>())
			{
				// Messages for entities without a sprite are ignored.
				if (HasComponent<SpriteComponent>(message.entity))
				{
					if (HasComponent<FlickerComponent>(message.entity))
					{
						FlickerComponent flicker = GetComponent<FlickerComponent>(message.entity);

						if (resetFlickerComponents.ContainsKey(message.entity))
						{
							// Stored 0.2 plus two messages of 0.1 in one frame gives 0.3, then
							// 0.4.
							resetFlickerComponents[message.entity] = new FlickerComponent(resetFlickerComponents[message.entity].time + message.time);
						}
						else
						{
							resetFlickerComponents.Add(message.entity, new FlickerComponent(flicker.time + message.time));
						}
					}
					else
					{
						SpriteComponent sprite = GetComponent<SpriteComponent>(message.entity);
						FlickerComponent flicker = new FlickerComponent(message.time);
						SetComponent(message.entity, flicker);

						UpdateSpriteMessage updateSpriteMessage = new UpdateSpriteMessage();
						updateSpriteMessage.color = sprite.color;
						updateSpriteMessage.entity = message.entity;
						updateSpriteMessage.frame = sprite.frame;
						updateSpriteMessage.frames = sprite.frames;
						updateSpriteMessage.frameTime = sprite.frameTime;
						updateSpriteMessage.layer = sprite.layer;
						updateSpriteMessage.texture = sprite.texture;
						// The sprite starts hidden on the first frame of a new flicker.
						updateSpriteMessage.render = false;

						// Turn off the player's collider when flickering starts
						if (HasComponent<PlayerComponent>(message.entity))
						{
							ShapeComponent shapeComponent = GetComponent<ShapeComponent>(message.entity);
							UpdateShapeMessage updateShapeMessage = new UpdateShapeMessage();
							updateShapeMessage.entity = message.entity;
							updateShapeMessage.colliding = false;
							updateShapeMessage.shape = shapeComponent.shape;
							SendMessage(updateShapeMessage);
						}

						SendMessage(updateSpriteMessage);
					}
				}
			}

			// Flicker entity sprite
			foreach (var(flicker, entity) in ReadComponentsIncludingEntity<FlickerComponent>())
			{
				if (HasComponent<SpriteComponent>(entity))
				{
					// The new time is the base time minus dt; 0.1 minus 0.016 leaves 0.084.
					FlickerComponent newFlicker = new FlickerComponent((resetFlickerComponents.ContainsKey(entity) ? resetFlickerComponents[entity].time : flicker.time) - (float)dt);
					SpriteComponent sprite = GetComponent<SpriteComponent>(entity);

					UpdateSpriteMessage updateSpriteMessage = new UpdateSpriteMessage();
					updateSpriteMessage.color = sprite.color;
					updateSpriteMessage.entity = entity;
					updateSpriteMessage.frame = sprite.frame;
					updateSpriteMessage.frames = sprite.frames;
					updateSpriteMessage.frameTime = sprite.frameTime;
					updateSpriteMessage.layer = sprite.layer;
					updateSpriteMessage.texture = sprite.texture;
					// Visibility flips each frame while time remains, and is forced on when it
					// ends so the sprite is not left hidden.
					updateSpriteMessage.render = (newFlicker.time > 0 ? !sprite.render : true);

					UpdateShapeMessage updateShapeMessage = new UpdateShapeMessage();
					updateShapeMessage.entity = entity;
					// Collisions stay off while flickering and come back on the frame the time
					// runs out; this is only sent for the player.
					updateShapeMessage.colliding = (newFlicker.time <= 0);

					// Make entity's collider go away while it is flickering
					if (HasComponent<PlayerComponent>(entity))
					{
						updateShapeMessage.shape = GetComponent<ShapeComponent>(entity).shape;
						SendMessage(updateShapeMessage);
					}

					SendMessage(updateSpriteMessage);

					// Stop flickering
					if (newFlicker.time <= 0)
					{
						RemoveComponent<FlickerComponent>(entity);
					}
					else
					{
						SetComponent(entity, newFlicker);
					}
				}
			}
		}
	}
}
