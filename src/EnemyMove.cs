using UnityEngine;

public class EnemyMove : MonoBehaviour 
{
    //control parameter for the intensitiy of the earthquake, e.g. 1-10
    public float intensity = 1.0f;

    private Vector3 startPosition;
    private Quaternion startRotation;

    private Vector3 nextPosition;
    private Quaternion nextRotation;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    private float nextShake;
    private float lastShake;
	
    void OnEnable()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;

        lastPosition = startPosition;
        lastRotation = startRotation;

        nextShake = Time.time;
        lastShake = Time.time;
    }

    void OnDisable()
    {
        transform.position = startPosition;
        transform.rotation = startRotation;
    }

	// Update is called once per frame
	void Update () 
    {
        //without intensity there is no shake to lerp along
        if (intensity <= 0.0f)
            return;

        //generate next position and lerp towards it
        if (nextShake <= Time.time && intensity > 0.0f)
        {
            lastPosition = transform.position;
            lastRotation = transform.rotation;

            //translate by up to 10% of intensity
            nextPosition = (startPosition + UnityEngine.Random.insideUnitSphere * intensity * 0.1f);
			//but only on X and Y axis (no shaking towards player)
			nextPosition = new Vector3(nextPosition.x, nextPosition.y, startPosition.z);

            //rotation is rotated on z axis by intensity degree * 3
			transform.rotation = startRotation;
            transform.Rotate(Vector3.forward, (UnityEngine.Random.value - 0.5f) * intensity * 3.0f);
            nextRotation = transform.rotation;
            //reset to after transform rotation, which will be overwritten in the next step
			transform.rotation = lastRotation;
            
            //time of next shake is inversely proportional to the intensity
            nextShake = Time.time + 8.0f / (intensity * 4.0f);
            lastShake = Time.time;
        }

        //lerp inbetween, depending on current time
        transform.position = Vector3.Lerp(lastPosition, nextPosition, (Time.time - lastShake) / (nextShake - lastShake));
        transform.rotation = Quaternion.Lerp(lastRotation, nextRotation, (Time.time - lastShake) / (nextShake - lastShake));
	}
}
