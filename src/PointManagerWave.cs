/// <summary>
/// keep track of maximum points on an absolute scale
/// why not plainly in relative values?
/// so distinct ratings can be calculated
/// </summary>
public class PointManagerWave {
	public int waveNumber { get; private set; }
	
	public PointManagerWave (int waveNumber) {
		this.waveNumber = waveNumber;
	}
	
	public float GetWaveRelativeRating () {
		if (pointsMax == 0 || (pointsMax - pointsMin) == 0) {
			return 0;
		}

		return (pointsReached - pointsMin) * 1f / (pointsMax - pointsMin);
	}

	private int pointsMax;
	private int pointsMin;
	private int pointsReached;
	
	public int GetPointsReached () {
		return pointsReached;
	}
	
	public void AddPoints (int min, int max, int reached) {
		pointsMin += min;
		pointsMax += max;
		pointsReached += reached;
	}
}
