/*
 * Animates a cube in two phases. While ChargeTimer counts down, the cube eases toward
 * ChargePosition and spins slowly. After that it rises with growing speed and spins ever faster.
 * reset rewinds it so the cube can be reused.
 */
using UnityEngine;

public class CubeFlyOff : MonoBehaviour {

    public float ChargeTimer = 3f;
    public float FloatUpSpeed = 8f;
    public Vector3 ChargePosition;
    public Vector3 DistantPosition;


    void Start () {
		
	}

    public void reset()
    {
        transform.rotation = Quaternion.Euler(0, 0, 0);
        ChargeTimer = 0.6f;
        FloatUpSpeed = 7f;
    }
	
	// Update is called once per frame
	void Update () {
        if(ChargeTimer >= 0f)
        {
            ChargeTimer -= Time.deltaTime;
            transform.position = Vector3.Lerp(transform.position, ChargePosition, Time.deltaTime * 4);
            transform.Rotate(Vector3.up * 110 * Time.deltaTime);
        }
        else
        {
            // Speed grows by 80 per second, so from the reset value of 7 it reaches 47 after half
            // a second, which gives a spin of 110 + 470 = 580 degrees per second.
            FloatUpSpeed += 80 * Time.deltaTime;
            transform.Rotate(Vector3.up * (110 + FloatUpSpeed * 10) * Time.deltaTime);
            transform.position += new Vector3(0, FloatUpSpeed * Time.deltaTime, 0);
        }
	}
}
