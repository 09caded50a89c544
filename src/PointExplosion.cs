/*
 * When it starts, it gives each collider within ExplosionRaduis a new Rigidbody, pushes it outward
 * from this position with ExplosionForce and an upward modifier of 3, makes its renderer visible,
 * then destroys its own GameObject.
 */
using UnityEngine;

public class PointExplosion : MonoBehaviour {


    public GameObject GameManager;

    public float ExplosionRaduis;
    public int ExplosionForce;

    // Use this for initialization
    void Start() {
        Collider[] colliders = Physics.OverlapSphere(this.transform.position, ExplosionRaduis);
        for (int x = 0; x < colliders.Length; x++) {
            colliders[x].gameObject.AddComponent<Rigidbody>();
            colliders[x].gameObject.GetComponent<Rigidbody>().AddExplosionForce(ExplosionForce, this.transform.position, ExplosionRaduis, 3f);
            colliders[x].gameObject.GetComponent<Renderer>().enabled = true;
        }
        Destroy(this.gameObject);
    }
}
