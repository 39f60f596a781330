/*
 * Moves a sprite through a seven-second loop. It fades in over the first second, drifts down at
 * velocity units per second until second five, fades out from second four to five, and then waits
 * until second seven before snapping back.
 */
using UnityEngine;

public class Waves : MonoBehaviour
{
    public Vector3 delta = Vector3.zero;
    public float deltaTime;

    private float time;
    private Vector3 originalPos;
    private float velocity = 0.02f;

    private SpriteController sc;

    void Start ()
    {
        originalPos = transform.position + delta;
        transform.position = originalPos;
        sc = GetComponent<SpriteController>();
        sc.Alpha = 0;
        // A negative start delays the first cycle. With deltaTime 2, the fade-in begins two
        // seconds after Start.
        time = -deltaTime;
    }
	
	void Update ()
    {
        time += Time.deltaTime;
        if (time < 1)
        {
            sc.Alpha = Mathf.Clamp(time, 0, 1);
        }
        if (time > 4)
        {
            sc.Alpha = Mathf.Clamp(5 - time, 0, 1);
        }
        // The drift totals about 0.1 units per cycle.
        if (time > 0 && time <= 5)
        {
            transform.position += new Vector3(0, -1 * velocity * Time.deltaTime, 0);
        }
        if (time > 7)
        {
            // Later cycles restart at 0, so deltaTime only offsets the first one.
            transform.position = originalPos;
            time = 0;
            sc.Alpha = 0;
        }
    }
}
