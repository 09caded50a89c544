/*
 * Dims the Light on this GameObject linearly from its starting intensity to zero over life
 * seconds, then destroys the GameObject when killAfterLife is set.
 */
using UnityEngine;

namespace HyperbitArsenal {
public class HyperbitLightFade : MonoBehaviour {
	
	private Light li;
	private float initIntensity;
	
	[Header("Seconds to dim the light")]
	public float life = 0.2f;
	
	public bool killAfterLife = true;
	
	// Use this for initialization
	void Start () {
		if(gameObject.GetComponent<Light>()){
			li = gameObject.GetComponent<Light>();
			initIntensity = li.intensity;
		}else{
			print("No light object found on " + gameObject.name);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(gameObject.GetComponent<Light>()){
			// With life 0.2, each second removes five times the starting intensity.
			li.intensity -= initIntensity * (Time.deltaTime / life);
			if(killAfterLife){
				if(li.intensity <= 0){
					Destroy(gameObject);
				}
			}
		}
	}
}
}
