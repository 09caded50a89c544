/*
 * Spins its GameObject each frame by rotateVector degrees per second, around local or world axes
 * as rotateSpace selects.
 */
using UnityEngine;

namespace HyperbitArsenal {
public class HyperbitRotation : MonoBehaviour {
	
	public enum spaceEnum {
		Local,
		World
	};
	
	public spaceEnum rotateSpace;
	
	[Header("Rotate axises by degrees per second")]
	public Vector3 rotateVector = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(rotateSpace == HyperbitRotation.spaceEnum.Local){
			// Scaling by deltaTime keeps the rotation rate per second independent of the frame
			// rate.
			gameObject.transform.Rotate(rotateVector * Time.deltaTime);
		}
		
		if(rotateSpace == HyperbitRotation.spaceEnum.World){
			gameObject.transform.Rotate(rotateVector * Time.deltaTime, Space.World);
		}
		
	}
}
}
