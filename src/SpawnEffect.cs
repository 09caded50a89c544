/*
 * Makes the object a white colour at 0.75 alpha when it starts. Each frame it grows by 0.8 units
 * per second on every axis and loses 2 alpha per second, then destroys itself once alpha reaches
 * zero, about 0.375 seconds in.
 */
using UnityEngine;

public class SpawnEffect : MonoBehaviour {

    // Use this for initialization
    void Start() {
        GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.75f);
    }

    // Update is called once per frame
    void Update() {
        transform.localScale += new Vector3(0.8f * Time.deltaTime, 0.8f * Time.deltaTime, 0.8f * Time.deltaTime);

        if (GetComponent<Renderer>().material.color.a > 0) {
            GetComponent<Renderer>().material.color -= new Color(0, 0, 0, 2f * Time.deltaTime);
        } else {
            Destroy(this.gameObject);
        }
    }
}
