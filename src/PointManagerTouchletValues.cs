/// <summary>
/// Stores the lifetime and hit time of one registered touchlet hit.
/// </summary>
public class PointManagerTouchletValues {
	public float lifetime;
	public float hittime;
	
	public PointManagerTouchletValues (float lifetime, float hittime) {
		this.lifetime = lifetime;
		this.hittime = hittime;
	}
}
