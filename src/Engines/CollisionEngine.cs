/*
 * Runs once per frame to keep the player on screen, resolve player and bullet contacts, and remove
 * enemies and powerups that have passed the bottom edge. Each frame it fills a spatial hash with
 * the shapes marked colliding and queries it around the player and around each active bullet. Each
 * candidate is confirmed with an exact GJK test, and the hash is cleared at the end. Results are
 * either sent as messages or applied at once through Destroy. Nothing runs while no player exists
 * or once a VictoryComponent is present.
 */
using System.Linq;
using System.Numerics;
using Encompass;
using MoonTools.Core.Bonk;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;


namespace Shmup.Engines
{
	[Reads(typeof(TransformComponent), typeof(ShapeComponent), typeof(PlayerComponent), typeof(EnemyComponent), typeof(BulletComponent), typeof(SpriteComponent), typeof(PowerupComponent), typeof(BloodComponent), typeof(VictoryComponent))]
	[Sends(typeof(UpdatePositionMessage), typeof(KillPlayerMessage), typeof(DeactivateBulletMessage), typeof(DamageEnemyMessage), typeof(GetPowerupMessage), typeof(GetBloodMessage))]
	public class CollisionEngine : Engine
	{
		/// <summary>
		/// Created lazily with 32-unit cells and rebuilt from scratch every frame, so it never has
		/// to track movement between frames.
		/// </summary>
		private SpatialHash<Entity> spatialHash;

		public override void Update(double dt)
		{
			if (spatialHash == null)
			{
				spatialHash = new SpatialHash<Entity>(32);
			}

			// Also stops every check once any VictoryComponent exists. This return comes before
			// any insert, so the hash is still empty and needs no clearing here.
			if (!SomeComponent<PlayerComponent>() || SomeComponent<VictoryComponent>())
			{
				// no collision detection without a player
				return;
			}

			// we know there is only one player
			var (playerComponent, playerEntity) = this.ReadComponentIncludingEntity<PlayerComponent>();
			// The single player is expected to carry both a transform and a shape.
			var playerTransform = GetComponent<TransformComponent>(playerEntity);
			var playerCollider = GetComponent<ShapeComponent>(playerEntity);

			// player stays within the screen
			var pos = playerTransform.transform.Position.ToVector2();
			// Offset that pushes the player back inside; for example, X = 310 on the 300-wide target
			// gives -10.
			var outside = Vector2.Zero;
			if (pos.X > Game.renderTarget.Width)
			{
				outside.X += Game.renderTarget.Width - pos.X;
			}
			else if (pos.X < 0)
			{
				outside.X += 0 - pos.X;
			}
			if (pos.Y > Game.renderTarget.Height)
			{
				outside.Y += Game.renderTarget.Height - pos.Y;
			}
			else if (pos.Y < 0)
			{
				outside.Y += 0 - pos.Y;
			}
			// The correction goes out as a message rather than being set directly, so it takes
			// effect wherever UpdatePositionMessage is handled.
			if (outside.Length() != 0)
			{
				UpdatePositionMessage m;
				m.deltaPosition = outside;
				m.entity = playerEntity;
				SendMessage(m);
			}

			// collision detection
			foreach (var (es, entity) in ReadComponentsIncludingEntity<ShapeComponent>())
			{
				// Shapes whose colliding flag is off are left out of the hash, so no query can
				// return them this frame.
				if (es.colliding)
				{
					var t = GetComponent<TransformComponent>(entity);
					spatialHash.Insert(entity, es.shape, t.transform);
				}
			}

			// Distinct collapses duplicate results for an entity that the hash returns more than
			// once, such as one that spans several cells.
			foreach (var (otherEntity, otherShape, otherTransform) in spatialHash.Retrieve(playerEntity, playerCollider.shape, playerTransform.transform).Distinct())
			{
				// Enemy contact depends on the player's colliding flag. When that flag is off, an
				// enemy falls through to the powerup and blood checks, which do not test the flag.
				if (playerCollider.colliding && HasComponent<EnemyComponent>(otherEntity))
				{
					// player hitting enemy
					if (GJK2D.TestCollision(playerCollider.shape, playerTransform.transform, otherShape, otherTransform))
					{
						KillPlayerMessage mess;
						SendMessage(mess);
					}
				}
				else if (HasComponent<PowerupComponent>(otherEntity))
				{
					if (GJK2D.TestCollision(playerCollider.shape, playerTransform.transform, otherShape, otherTransform))
					{
						// powerups are one use - destroy after picking up
						var powerupComponent = GetComponent<PowerupComponent>(otherEntity);
						GetPowerupMessage mess;
						mess.powerupType = powerupComponent.type;
						SendMessage(mess);
						// The powerup is destroyed right after its message is sent, so it cannot
						// be collected a second time.
						Destroy(otherEntity);
					}
				}
				else if (HasComponent<BloodComponent>(otherEntity) && GJK2D.TestCollision(playerCollider.shape, playerTransform.transform, otherShape, otherTransform))
				{
					GetBloodMessage mess;
					SendMessage(mess);
					Destroy(otherEntity);
				}
			}

			// bullets that exist
			foreach (var (bullet, entity) in ReadComponentsIncludingEntity<BulletComponent>())
			{
				if (bullet.activated)
				{
					var bulletTransform = GetComponent<TransformComponent>(entity);
					var bulletCollider = GetComponent<ShapeComponent>(entity);
					bool despawn = false;

					// The break after a hit limits each bullet to one victim per frame, even if
					// the query returns more candidates.
					foreach (var (otherEntity, otherShape, otherTransform) in spatialHash.Retrieve(entity, bulletCollider.shape, bulletTransform.transform))
					{
						// bullet collision
						if (bullet.damages == Damages.Player && HasComponent<PlayerComponent>(otherEntity))
						{
							if (GJK2D.TestCollision(bulletCollider.shape, bulletTransform.transform, otherShape, otherTransform))
							{
								// deactivate the bullet
								DeactivateBulletMessage bm;
								bm.entity = entity;
								SendMessage(bm);
								despawn = true;

								// bullets hitting players
								KillPlayerMessage mess;
								SendMessage(mess);
								Game.game.Sleep(0.1f);

								// breaks after damage
								break;
							}
						}
						else if (bullet.damages == Damages.Enemy && HasComponent<EnemyComponent>(otherEntity))
						{
							if (GJK2D.TestCollision(bulletCollider.shape, bulletTransform.transform, otherShape, otherTransform))
							{
								// deactivate the bullet
								DeactivateBulletMessage bm;
								bm.entity = entity;
								SendMessage(bm);
								despawn = true;

								// bullets hitting enemies
								DamageEnemyMessage mess;
								// amount determines how much health the enemy loses
								mess.amount = 1 + playerComponent.bloodRank;
								// With bloodRank 2, for example, the amount above is 3.
								mess.entity = otherEntity;
								SendMessage(mess);
								Game.game.Sleep(0.02f);

								// breaks after damage
								break;
							}
						}
					}

					// bullets despawn if they go off screen
					if (!despawn)
					{
						// This check is skipped for bullets a hit already deactivated this frame,
						// so each bullet gets at most one DeactivateBulletMessage.
						var bulletPosition = bulletTransform.transform.Position.ToVector2();
						if (
							bulletPosition.X > Game.renderTarget.Width ||
							bulletPosition.Y > Game.renderTarget.Height ||
							bulletPosition.X < 0 ||
							bulletPosition.Y < 0)
						{
							DeactivateBulletMessage bm;
							bm.entity = entity;
							SendMessage(bm);
						}
					}
				}
			}

			// down-falling enemies check
			foreach (var (falling, entity) in ReadComponentsIncludingEntity<EnemyComponent>())
			{
				var t = GetComponent<TransformComponent>(entity);
				var s = GetComponent<SpriteComponent>(entity);

				// Enemies get a margin of their own texture height below the bottom edge. For a
				// 300-high target and a 16-high texture, removal starts past Y = 316. Every enemy
				// must carry a SpriteComponent for this read to work.
				if (t.transform.Position.Y > Game.renderTarget.Height + s.texture.Height)
				{
					Destroy(entity);
				}
			}

			// powerups that fall off screen are destroyed
			foreach (var (powerup, entity) in ReadComponentsIncludingEntity<PowerupComponent>())
			{
				var t = GetComponent<TransformComponent>(entity);
				var renderPosition = t.transform.Position.ToVector2();
				// Powerups have no margin and are destroyed as soon as their position passes the
				// bottom edge.
				if (renderPosition.Y > Game.renderTarget.Height)
				{
					Destroy(entity);
				}
			}

			// Must run on every pass that inserted, or this frame's entities would be returned by
			// the next frame's queries.
			spatialHash.Clear();
		}
	}
}
