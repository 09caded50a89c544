using UnityEngine;

public class SW_Explosion : MonoBehaviour
{
    public bool BlowUp = false;
    public float ExplosionRaduis = 0.5f;
    public float ExplosionPower = 2.5f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (BlowUp)
        {
            // Fires once: every collider within the radius gets a Rigidbody if it has none, and an
            // explosion push with upward modifier 3. This object is then destroyed.
            Collider[] affectedObjs = Physics.OverlapSphere(transform.position, ExplosionRaduis);
            for (int i = 0; i < affectedObjs.Length; i++)
            {
                if (affectedObjs[i].gameObject.GetComponent<Rigidbody>() == null)
                affectedObjs[i].gameObject.AddComponent<Rigidbody>();
                affectedObjs[i].gameObject.GetComponent<Rigidbody>().AddExplosionForce(ExplosionPower, transform.position, ExplosionRaduis, 3f);
            }
            Destroy(gameObject);
        }
    }

}
