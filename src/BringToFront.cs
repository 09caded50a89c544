/*
 * On each enable, moves this transform to its parent's last sibling slot.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour {
	void OnEnable() {
		transform.SetAsLastSibling();
	}
}
