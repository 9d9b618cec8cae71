/*
 * Shifts the weighted value draw after every enemiesPerIncrement kills; StartLevel must run first
 * to load the weights and reset the count.
 */
using UnityEngine;

public class EnemyHitpointManager : AbstractPossibilityBalanceManager {

	int enemyKillCount = 0;
	public int enemiesPerIncrement = 1;

	public static EnemyHitpointManager Get() {
		return SbManagerProvider.Get<EnemyHitpointManager>();
	}

	public void StartLevel() {
		Init();
        enemyKillCount = 0;

		// Zero would make the modulo in OnEnemyDeath divide by zero. With 3, the 3rd, 6th and
		// later multiples call Increment.
		if (enemiesPerIncrement == 0)
			enemiesPerIncrement = 1;
	}

	public void OnEnemyDeath() {
		enemyKillCount++;
		if (enemyKillCount % enemiesPerIncrement == 0) {
			Increment();
		}
	}
}
