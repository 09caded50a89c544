/*
 * Stacks up to nine layer objects above this transform and, when FreakOut is set, shakes the stack
 * around the world origin. Slot 0 holds the base that resetLayers keeps. addLayer appends at
 * currentLayerIdx, and removeIfAdded compacts the array. Each frame, Update eases every filled
 * slot to a height set by its distance from the newest entry.
 */
using UnityEngine;

public class CubeManager : MonoBehaviour {

    /// <summary>
    /// Filled slots run without gaps, because addLayer appends at the next free index and
    /// removeIfAdded shifts later entries down.
    /// </summary>
    public GameObject[] Layer = new GameObject[9];

    public float smoothFactor = 2.0f;

    public bool FreakOut = false;
    public bool InPositionToFreakOut = false;


    private float[] FreakOutSpeeds = new float[3];
    private int currentLayerIdx = 1;

	void Start () {

        for (int i = 0; i < 9; i++)
        {
            Layer[i] = null;
        }

	}

    /// <summary>
    /// Clears slots 1 to 8 and deactivates their objects, keeping the base in slot 0, which must be
    /// non-null here. The base is snapped back onto this transform.
    /// </summary>
    public void resetLayers()
    {
        for(int i = 1; i < 9; i++)
        {
            if(Layer[i] != null)
            {
                Layer[i].GetComponent<Strip>().reset();
                Layer[i].SetActive(false);
                Layer[i] = null;
            }
           
        }
        Layer[0].transform.position = transform.position;
        Layer[0].GetComponent<Strip>().stopCharge();
        currentLayerIdx = 1;
    }

    public void removeIfAdded(GameObject strip)
    {
        int index = System.Array.IndexOf(Layer, strip);
        if(index > -1)
        {
            Layer[index] = null;
            // Shifts each later entry down one slot so the array stays gapless. Slot 8 is then
            // emptied, since its content has been copied down.
            for (; index < 8; ++index)
            {
                Layer[index] = Layer[index + 1];
            }
            Layer[8] = null;
            currentLayerIdx -= 1;
        }
    }

    public void addLayer(GameObject AdditionalLayer)
    {
        Layer[currentLayerIdx] = AdditionalLayer;
        currentLayerIdx++;
    }

	// Update is called once per frame
	void Update () {


        if(FreakOut == true && InPositionToFreakOut == false && Vector3.Distance(transform.position, new Vector3(0, 0, 0)) < 0.1f)
        {
            InPositionToFreakOut = true;
        }


        if(FreakOut == true && InPositionToFreakOut == true)
        {
            // Random.Range with int arguments yields -12 to 11, so a roll can come out near zero.
            // Rerolling while the summed magnitude is under 20 keeps the shake visibly fast.
            if(Mathf.Abs(FreakOutSpeeds[0]) + Mathf.Abs(FreakOutSpeeds[1]) + Mathf.Abs(FreakOutSpeeds[2]) < 20f)
            {
                FreakOutSpeeds[0] = UnityEngine.Random.Range(-12, 12);
                FreakOutSpeeds[1] = UnityEngine.Random.Range(-12, 12);
                FreakOutSpeeds[2] = UnityEngine.Random.Range(-12, 12);
            }

            transform.position += new Vector3(FreakOutSpeeds[0], FreakOutSpeeds[1], FreakOutSpeeds[2] ) * Time.deltaTime;


            // Keeps the shake within 0.7 units of the origin by snapping back and choosing a new
            // velocity.
            if(Vector3.Distance(transform.position, new Vector3(0, 0, 0)) > 0.7f)
            {

                transform.position = new Vector3(0, 0, 0);
                FreakOutSpeeds[0] = UnityEngine.Random.Range(-12, 12);
                FreakOutSpeeds[1] = UnityEngine.Random.Range(-12, 12);
                FreakOutSpeeds[2] = UnityEngine.Random.Range(-12, 12);
            }

        }
        else if(FreakOut == false)
        {
            InPositionToFreakOut = false;
        }

        for (int i = 0; i < 9; i++)
        {
            if(Layer[i] != null)
            {
                // The newest layer sits lowest. With currentLayerIdx 3, slot 0 targets +2, slot 1
                // targets +1 and slot 2 targets +0 above this transform.
                Vector3 NewPosition = new Vector3(transform.position.x, transform.position.y + ((currentLayerIdx - i) - 1), transform.position.z);
                Layer[i].transform.position = Vector3.Lerp(Layer[i].transform.position, NewPosition, Time.deltaTime * smoothFactor);
            }

        }



	}
}
