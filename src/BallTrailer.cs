/*
 * Moves Ball in axis-aligned steps between the positions of EdgyParent's first twelve children,
 * and keeps Ball active only while the sibling GameManager reports the game running. When Ball has
 * reached its target, or no target is set yet, a new child in the same row or column is picked.
 * Otherwise Ball steps toward the current target.
 */
using UnityEngine;
using System;

public class BallTrailer : MonoBehaviour{
	public Transform Ball;
    public GameObject EdgyParent;
    public Vector3 Target;
    public Vector3 LastPosition;
	public float Speed = 10.0f;

	
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	        Ball.gameObject.active = this.gameObject.GetComponent<GameManager>().GameRunning;
    		// A zero x and z counts as no target yet. The search starts at a random child index
    		// and scans up to index 11, skipping children at Ball's position or at the previous
    		// target; if none qualifies, the next frame tries again.
    		if ((Target.x==0 && Target.z==0) || (Ball.position.x == Target.x && Ball.position.z == Target.z)) {
            for (int i = UnityEngine.Random.Range(0, 12); i < 12; i++) {
                if (EdgyParent.transform.GetChild(i).transform.position != Ball.position 
                && EdgyParent.transform.GetChild(i).transform.position != this.LastPosition 
                && (EdgyParent.transform.GetChild(i).transform.position.x == Ball.transform.position.x || EdgyParent.transform.GetChild(i).transform.position.z == Ball.transform.position.z)) {
                    LastPosition = Target;
                    Target = EdgyParent.transform.GetChild(i).transform.position; 
                    break;
                }
            }
        } else {
            // Move our position a step closer to the target.
            // move to the right
                if(Target.x > Ball.transform.position.x){
                    Ball.Translate(Speed * Time.deltaTime, 0.0f, 0.0f);                                   
                }
                // move to the left
                else if (Target.x < Ball.transform.position.x){
                    Ball.Translate(-Speed * Time.deltaTime, 0.0f, 0.0f);
                }
                // move up
                if (Target.z > Ball.transform.position.z){
                    Ball.Translate(0.0f, 0.0f, Speed * Time.deltaTime);
                }
                // move down
                else if (Target.z < Ball.transform.position.z) {
                    Ball.Translate(0.0f, 0.0f, -Speed * Time.deltaTime);
                }
                // Check if we've reached the destination
            if (Vector3.Distance(Ball.transform.position, Target) < 0.2f)
            {
                Ball.transform.position = Target;
            }
        }


	}



}
