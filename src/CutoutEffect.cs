/*
 * Steers Trailer toward the first four Target transforms in turn at Speed, snapping onto each one
 * when within 0.35 units. After the last target it destroys its own GameObject once
 * TimedDestruction has dropped below zero.
 */
using UnityEngine;

public class CutoutEffect : MonoBehaviour {

    public Transform[] Target;
    public Transform Trailer;
    public float Speed;
    private int TargetNumber = 0;

    private float TimedDestruction = 0;

    

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// Indices 0 to 3 are visited, so Target needs at least four entries.
		if(TargetNumber <= 3)
        {
            Trailer.transform.LookAt(Target[TargetNumber]);
            Trailer.transform.Translate(Vector3.forward * Speed * Time.deltaTime);

            if(Vector3.Distance(Trailer.transform.position, Target[TargetNumber].position) < 0.35f)
            {
                Trailer.transform.position = Target[TargetNumber].position;
                TargetNumber++;
            }

        }
        else
        {
            // Starting from 0, the countdown goes negative on the first frame after the last
            // target, and destruction follows on the next frame.
            if (TimedDestruction >= 0f)
            {
                TimedDestruction -= Time.deltaTime;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        
        
        
	}
}
