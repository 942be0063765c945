using Encompass;
using Shmup.Components;
using Shmup.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shmup.Engines
{
	[Reads(
		typeof(EnemyComponent),
		typeof(PlayerComponent),
		typeof(PowerupComponent),
		typeof(BossComponent),
		typeof(VictoryComponent)
	)]
	[Sends(
		typeof(CreateEnemyMessage),
		typeof(CreatePowerupMessage),
		typeof(CreateBossMessage)
		)]
	public class LevelEngine : Engine
	{
		// Time between powerup spawns
		float powerupTimer;
		float powerupTime;
		float minPowerupTime = 1;
		float maxPowerupTime = 30;

		// Time between enemy spawns
		float maxEnemyTime = 2;
		float enemyTimer;
		float enemyTime;
		float minEnemyTime;

		// Time between boss spawns
		float startBossTime = 30;
		float bossTime;
		float bossTimer;
		float bossTimeMult = 1.66f;
		float maxBossTime = 500;

		/// <summary>
		/// Spawns enemy groups on random timers until the boss timer passes, then waits for the
		/// field to clear before requesting a boss.
		/// </summary>
		public override void Update(double dt)
		{
			#region Powerups
			// Generates a new time between spawns for powerups
			if (powerupTime == 0)
			{
				// The sum of two draws leans toward the middle of the range, about 2 to 30 seconds
				// here.
				powerupTime = RNG.GetFloat(minPowerupTime, maxPowerupTime / 2) + RNG.GetFloat(minPowerupTime, maxPowerupTime / 2);
			}
			#endregion

			#region Enemies
			// Generates a new time between spawns for enemies
			if (enemyTime == 0)
			{
				// minEnemyTime is never set, so each draw runs from 0 to 1 and the total from 0 to
				// 2 seconds.
				enemyTime = RNG.GetFloat(minEnemyTime, maxEnemyTime / 2) + RNG.GetFloat(minEnemyTime, maxEnemyTime / 2);
			}

			// Only runs game if player is alive and has not won yet
			if (!SomeComponent<PlayerComponent>() || SomeComponent<VictoryComponent>())
			{
				// While the player is dead or has won, the boss schedule returns to its starting
				// value.
				bossTimer = 0;
				bossTime = startBossTime;
				return;
			}

			// Run enemy spawns
			IEnumerable<EnemyComponent> enemies = ReadComponents<EnemyComponent>();
			if (bossTimer <= bossTime && !SomeComponent<BossComponent>())
			{
				// Every time enemy timer exceeds the enemy time, spawn a group of enemies, modify the enemy time
				if (enemyTimer >= enemyTime || enemies.Count() == 0)
				{
					// Fewer enemies make a spawn likelier: with 4 alive the chance is 1/4; with
					// none, 1/0 is infinity, so it always spawns.
					if (RNG.GetFloat(0, 1) <= ((1f / enemies.Count())))
					{
						int enemiesToCreate = RNG.GetInt(1, 6);
						for (int i = 0; i < enemiesToCreate; i++)
						{
							SendMessage(new CreateEnemyMessage());
						}
					}

					enemyTime = RNG.GetFloat(minEnemyTime, maxEnemyTime / 2) + RNG.GetFloat(minEnemyTime, maxEnemyTime / 2);
					enemyTimer = 0;
				}
				else if (enemyTimer < enemyTime)
				{
					enemyTimer += (float)dt;
				}

				bossTimer += (float)dt;
			}
			else
			{
                // The boss spawns once all remaining enemies are gone
                if (enemies.Count() == 0)
				{
					bossTimer = 0;
					// Each boss interval is 1.66 times longer: 30, 49.8, 82.7 seconds, capped at
					// 500.
					bossTime *= bossTimeMult;
					bossTime = Math.Clamp(bossTime, 0, maxBossTime);
					SendMessage(new CreateBossMessage());
				}
			}
			#endregion

			#region Logic
			// Spawn powerups once the powerup timer runs out
			if (powerupTimer >= powerupTime)
			{
				int powerupsToCreate = RNG.GetInt(1, 3);

				for (int i = 0; i < powerupsToCreate; i++)
				{
					SendMessage(new CreatePowerupMessage());
				}
				powerupTime = RNG.GetFloat(minPowerupTime, maxPowerupTime / 2) + RNG.GetFloat(minPowerupTime, maxPowerupTime / 2);
				powerupTimer = 0;
			}
			else
			{
				if (powerupTimer < powerupTime)
				{
					powerupTimer += (float)dt;
				}
			}

			#endregion
		}
	}
}
