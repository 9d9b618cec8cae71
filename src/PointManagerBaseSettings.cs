/*
 * Holds the base min and max points per hit and raises both in steps as enemies are killed. With
 * the defaults and 25 kills, 25 / 10 = 2 steps, giving min 2 + 2·2 = 6 and max 10 + 10·2 = 30.
 */
using UnityEngine;

[System.Serializable]
public class PointManagerBaseSettings {
	public int minPoints         = 2;
	public int maxPoints         = 10;

	public int minPointsIncrement = 2;
	public int maxPointsIncrement = 10;
	public int killsPerIncrement = 10;
	
	private int enemiesKilled = 0;
	
	public float relativeTimeForMaxPointsTouchlets  = 0.05f;
	public float relativeTimeForMaxPointsMovelets   = 0.1f;
	
	public int GetMinPoints () {
		return minPoints + minPointsIncrement * (enemiesKilled / killsPerIncrement);
	}
	
	public int GetMaxPoints () {
		return maxPoints + maxPointsIncrement * (enemiesKilled / killsPerIncrement);
	}
	
	public void SetEnemiesKilled (int enemiesKilled) {
		this.enemiesKilled = enemiesKilled;
	}
	
	public void Reset () {
		enemiesKilled = 0;
	}
}
