using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MoonTools.Core.Structs;
using Shmup.Components;
using Shmup.Messages;
using System.Numerics;

namespace Shmup.Engines
{
	/// <summary>
	/// Owns the boss-kill count that gates which enemy types and which boss can spawn, and turns
	/// damage messages into health loss, effects, score and removal.
	/// </summary>
	[Writes(
		typeof(EnemyComponent),
		typeof(BossComponent)
	)]
	[Reads(
		typeof(EnemyComponent),
		typeof(SpriteComponent),
		typeof(TransformComponent),
		typeof(PlayerComponent),
		typeof(BossComponent)
	)]
	[Receives(
		typeof(CreateEnemyMessage),
		typeof(DamageEnemyMessage),
		typeof(CreateBossMessage)
		)]
	[Sends(
		typeof(CreateFishMessage),
		typeof(CreateTibiaMessage),
		typeof(CreateDaffodilMessage),
		typeof(CreateKnifeMessage),
		typeof(CreateCrownMessage),
		typeof(CreateStarMessage),
		typeof(CreateOuroborosMessage),
		typeof(CreateTetrahedronMessage),
		typeof(CreateOctahedronMessage),
		typeof(CreateTulipMessage),
		typeof(UpdateSpriteMessage),
		typeof(FlickerMessage),
		typeof(CreateBloodMessage),
		typeof(ChangeScoreMessage),
		typeof(CreateSeraphMessage),
		typeof(PlaySoundMessage),
		typeof(PlayMusicMessage),
		typeof(CreateDeathMessage),
		typeof(CreateSunMessage),
		typeof(CreateShrimpMessage),
		typeof(CreateTriangleMessage),
		typeof(VictoryMessage)
	)]
	public class EnemyEngine : Engine
	{
		// Counts the # of bosses player has killed, used to determine which bosses and enemies should spawn
		int bossesKilled = 0;

		/// <summary>
		/// Order matters: the reset runs before spawning so a dead player's next spawns use the
		/// base roster, and damage is applied before the death sweep so a lethal hit removes the
		/// enemy in the same frame.
		/// </summary>
		public override void Update(double dt)
		{
			// Resets # of bosses player has killed if player dies, otherwise the player could use the token to skip bosses
			if (!SomeComponent<PlayerComponent>())
			{
				bossesKilled = 0;
			}

			// Create enemies
			foreach (CreateEnemyMessage message in ReadMessages<CreateEnemyMessage>())
			{
				Entity entity = CreateEntity();
				// Placeholder value; the loop below always replaces it before the component is
				// set.
				EnemyComponent enemy = new EnemyComponent(0);

				// Randomly select an enemy to create and set the appropriate health, as well as creating info about them in other engines
				bool foundEnemy = false;
				// Rerolls until a type allowed by bossesKilled comes up. Roll 8 has no case and
				// rolls 2 to 10 fail early on, so with no bosses killed only 2 of 11 rolls
				// succeed.
				while (!foundEnemy) // Returns false until proper type of enemy is found (found enemies based on boss count and random chance)
				{
					// Upper bound 11 is assumed exclusive here, giving rolls 0 to 10; raising it
					// without adding cases only adds rerolls.
					int enemyNum = RNG.GetInt(0, 11);
					switch (enemyNum) {
                        case 0:
                            // Fish (boss 0->)
                            SendMessage(new CreateFishMessage() { entity = entity });
							// The number passed in is the enemy's starting health, which also sets
							// its kill score through maxHitPoints.
							enemy = new EnemyComponent(3);
							foundEnemy = true;
							break;
						case 1:
                            // Tibia (boss 0->)
                            CreateTibiaMessage tibiaMessage = new CreateTibiaMessage() { entity = entity };
							enemy = new EnemyComponent(5);
							SendMessage(tibiaMessage);
							foundEnemy = true;
							break;
						case 2:
                            // Tulip (boss 1->)
                            if (bossesKilled >= 1)
							{
								CreateTulipMessage tulipMessage = new CreateTulipMessage() { entity = entity };
								SendMessage(tulipMessage);
								enemy = new EnemyComponent(8);
								foundEnemy = true;
							}
							break;
						case 3:
                            // Daffodil (boss 1->)
                            if (bossesKilled >= 1)
							{
								CreateDaffodilMessage daffodilMessage = new CreateDaffodilMessage() { entity = entity };
								SendMessage(daffodilMessage);
								enemy = new EnemyComponent(6);
								foundEnemy = true;
							}
							break;
						case 4:
                            // Knife (boss 2->)
                            if (bossesKilled >= 2)
							{
								CreateKnifeMessage knifeMessage = new CreateKnifeMessage() { entity = entity };
								SendMessage(knifeMessage);
								enemy = new EnemyComponent(10);
								foundEnemy = true;
							}
							break;
						case 5:
                            // Crown (boss 2->)
                            if (bossesKilled >= 2)
							{
								CreateCrownMessage crownMessage = new CreateCrownMessage() { entity = entity };
								SendMessage(crownMessage);
								enemy = new EnemyComponent(14);
								foundEnemy = true;
							}
							break;
						case 6:
                            // Star (boss 3->)
                            if (bossesKilled >= 3)
							{
								CreateStarMessage starMessage = new CreateStarMessage() { entity = entity };
								SendMessage(starMessage);
								enemy = new EnemyComponent(16);
								foundEnemy = true;
							}
							break;
						case 7:
                            // Ouroboros (boss 3->)
                            if (bossesKilled >= 3)
							{
								CreateOuroborosMessage ouroborosMessage = new CreateOuroborosMessage() { entity = entity };
								SendMessage(ouroborosMessage);
								enemy = new EnemyComponent(20);
								foundEnemy = true;
							}
							break;
						case 9:
                            // Tetrahedron (boss 4->)
                            if (bossesKilled >= 4)
							{
								CreateTetrahedronMessage tetrahedronMessage = new CreateTetrahedronMessage() { entity = entity };
								SendMessage(tetrahedronMessage);
								enemy = new EnemyComponent(24);
								foundEnemy = true;
							}
							break;
						case 10:
                            // Octahedron (boss 4->)
                            if (bossesKilled >= 4)
							{
								CreateOctahedronMessage octahedronMessage = new CreateOctahedronMessage() { entity = entity };
								SendMessage(octahedronMessage);
								enemy = new EnemyComponent(30);
								foundEnemy = true;
							}
							break;
					}
				}

                // Give new enemy its health
                SetComponent(entity, enemy);
            }

			// Create bosses (only if no boss currently exists)
			foreach (CreateBossMessage message in ReadMessages<CreateBossMessage>())
			{
				// Stops at the first message while a boss is alive, so duplicate boss requests in
				// one frame or during a fight create nothing.
				if (SomeComponent<BossComponent>()) { break; }

				Entity entity = CreateEntity();
				BossComponent boss = new BossComponent();
				boss.displayName = "";

				// With 5 or more kills no case matches and the boss keeps an empty name and has no
				// creation message sent.
				switch (bossesKilled) // Selects boss based on bosses killed
				{
					case 0:
                        // Giant Shrimp
                        boss.displayName = "GIANT SHRIMP";
						CreateShrimpMessage shrimpMessage = new CreateShrimpMessage() { entity = entity };
						SendMessage(shrimpMessage);
						break;
					case 1:
                        // Sun
                        boss.displayName = "THE SUN";
						CreateSunMessage sunMessage = new CreateSunMessage() { entity = entity };
						SendMessage(sunMessage);
						break;
					case 2:
                        // Death
                        boss.displayName = "DEATH";
						CreateDeathMessage deathMessage = new CreateDeathMessage() { entity = entity };
						SendMessage(deathMessage);
						break;
					case 3:
                        // Seraph
                        boss.displayName = "THE SERAPH";
						CreateSeraphMessage seraphMessage = new CreateSeraphMessage() { entity = entity };
						SendMessage(seraphMessage);
						break;
					case 4:
                        // Triangle
                        boss.displayName = "GOD";
						CreateTriangleMessage triangleMessage = new CreateTriangleMessage() { entity = entity };
						SendMessage(triangleMessage);
						break;
				}

				// Starts boss theme
				PlayMusicMessage musicMessage = new PlayMusicMessage();
				musicMessage.name = "boss";
				SendMessage(musicMessage);

				// Gives boss its health and healthbar
				SetComponent(entity, boss);
				// Boss health grows linearly with progress: the first boss has 250, the fifth
				// 1250.
				SetComponent(entity, new EnemyComponent(250 * (bossesKilled + 1)));
			}

			// Damage enemies
			foreach (DamageEnemyMessage message in ReadMessages<DamageEnemyMessage>())
			{
				// Assumes the entity still has enemy, sprite and transform components; the death
				// sweep below is what removes it.
				EnemyComponent enemy = GetComponent<EnemyComponent>(message.entity);
				SpriteComponent sprite = GetComponent<SpriteComponent>(message.entity);
				TransformComponent transform = GetComponent<TransformComponent>(message.entity);

				// Health may go below zero; anything at or under zero is removed in the sweep
				// below.
				enemy.hitPoints -= message.amount;
				SetComponent(message.entity, enemy);

				PlaySoundMessage damageSoundMessage = new PlaySoundMessage();
				damageSoundMessage.name = "enemy_hurt";
				SendMessage(damageSoundMessage);

				// If the damaged enemy is not a boss, the sprite will flicker
				if (!HasComponent<BossComponent>(message.entity))
				{
					FlickerMessage flickerMessage = new FlickerMessage() { entity = message.entity };
					flickerMessage.time = 0.1f;
					SendMessage(flickerMessage);
				}
                // Otherwise, boss creates a flash of blood when hit
                else
				{
					CreateBloodMessage bloodMessage = new CreateBloodMessage();
					// Hits on a boss spray a small fraction of the death amount: a 200x200 sprite
					// gives (400 * 0.025) = 10 particles against 400 on death.
					bloodMessage.amount = (int)((sprite.texture.Width + sprite.texture.Height) * 0.025f);
					bloodMessage.position = transform.transform.Position;
					bloodMessage.maxVelocity = ((sprite.texture.Width + sprite.texture.Height) * 2);
					SendMessage(bloodMessage);
				}
			}

			// Destroy entities with <= 0 health
			foreach (var(enemy, entity) in ReadComponentsIncludingEntity<EnemyComponent>())
			{
				// Only entities whose health has dropped to zero or below are cleared, covering
				// both normal enemies and bosses.
				if (enemy.hitPoints <= 0)
				{
					TransformComponent transform = GetComponent<TransformComponent>(entity);
					SpriteComponent sprite = GetComponent<SpriteComponent>(entity);

					// Create blood
					CreateBloodMessage bloodMessage = new CreateBloodMessage();
					bloodMessage.amount = sprite.texture.Width + sprite.texture.Height;
					bloodMessage.position = transform.transform.Position;
					bloodMessage.maxVelocity = ((sprite.texture.Width + sprite.texture.Height) * 2);
					SendMessage(bloodMessage);

					// Increase score and visual effects
					ChangeScoreMessage scoreMessage = new ChangeScoreMessage();
					// Base score is 100 per point of starting health, e.g. a Fish with 3 gives
					// 300.
					scoreMessage.amount = enemy.maxHitPoints * 100;
					// The boss check and messages below still use this entity after the destroy
					// call, within this same frame.
					Destroy(entity);
					Game.game.Shake(7, 0.25f);
					Game.game.Sleep(0.05f);

					PlaySoundMessage deathSoundMessage = new PlaySoundMessage();
					deathSoundMessage.name = "enemy_death";

					// If killing enemy was a boss, stop boss theme, give bonus points, and destroy boss
					if (HasComponent<BossComponent>(entity))
					{
						PlayMusicMessage musicMessage = new PlayMusicMessage();
						musicMessage.name = "default";
						SendMessage(musicMessage);

						// The count rises before the multiplier, so the first boss multiplies by
						// 10 and the fifth by 50: 1250 * 100 * 50 = 6,250,000.
						bossesKilled++;
						scoreMessage.amount *= (10 * (bossesKilled));

						deathSoundMessage.name = "boss_death";

						// If player has killed 5 bosses, game is won
						if (bossesKilled >= 5)
						{
							SendMessage(new VictoryMessage());
						}
					}

					SendMessage(deathSoundMessage);
					SendMessage(scoreMessage);
				}
			}
		}
	}
}
