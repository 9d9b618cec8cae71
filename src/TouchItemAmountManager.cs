/*
 * Counts enemy kills per level and calls Increment every enemiesPerIncrement kills; with 3 that is
 * kills 3, 6 and 9.
 */
using UnityEngine;

public class TouchItemAmountManager : AbstractPossibilityBalanceManager 
{
	private int enemyKillCount;
	public int enemiesPerIncrement = 1;

	public static TouchItemAmountManager Get(){
		return SbManagerProvider.Get<TouchItemAmountManager>();		
	}

	public void StartLevel(){
		Init();
		enemyKillCount = 0;
		// Zero would make the modulo below divide by zero.
		if(enemiesPerIncrement == 0){
			enemiesPerIncrement = 1;
		}
	}

	public void OnEnemyDeath(){
		enemyKillCount ++;
		if(enemyKillCount % enemiesPerIncrement == 0){
			Increment();
		}
	}

}
