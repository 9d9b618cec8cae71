/*
 * Pairs one Rating with the minimum relative rating that earns it.
 */
using UnityEngine;

[System.Serializable]
public class PointManagerRatingSettings {
	public PointManager.Rating rating;
	public float relativePointsNeeded;
}
