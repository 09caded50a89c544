/*
 * Toggles the active state of three assigned objects; SelectionBase makes editor clicks on child
 * objects select this object instead.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


[SelectionBase]
public class Cube:MonoBehaviour
{
	public GameObject Rays, Locked, NotOwned;
    
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void showHideRays (bool visible) {
		Rays.SetActive (visible);
	}

	public void showHideNotOwned (bool visible) {
		NotOwned.SetActive(visible);
	}
	
	public void showHideLocked (bool visible) {
		Locked.SetActive(visible);
	}

}
