using UnityEngine;

/// <summary>
/// Follow camera that eases toward a point behind and above the target, offset by yRotation
/// degrees.
/// </summary>
public class SmoothCamera : MonoBehaviour
{
    public Transform target;

    public float yRotation = 0;
    public float distance = 10.0f;
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;

    /// <summary>
    /// Keeps yRotation within 0..360 for positive amounts; e.g. 350 plus 20 becomes 10.
    /// </summary>
    public void IncrementRotation(int amount)
    {
        if (yRotation + amount <= 360)
        {
            yRotation += amount;
        }
        else
        {
            yRotation = amount - (360 - yRotation);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
            return;

        // Calculate the current rotation angles
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

		// LerpAngle takes the short way round the 0/360 seam; damping times deltaTime keeps the
		// easing frame-rate independent.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle + yRotation, rotationDamping * Time.deltaTime);

		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Places the camera distance units behind the target along the eased heading before the
		// height is set.
		transform.position -= currentRotation * Vector3.forward * distance;

		// Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
        
        // Always look at the target
        transform.LookAt(target);
    }
}
