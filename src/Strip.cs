/*
 * A Unity component that runs a strip of child cubes through a charge-in, reveal, colour-pulse and
 * optional self-destroy cycle. reset prepares the strip for reuse: for PLATFORM strips it creates
 * an overlay child once and hides the other cube renderers. StartupStrip gives each of up to 64
 * cubes a random base colour, a brighter partner colour and a starting shade. Update then fades
 * the overlay in, calls FinishCharging to reveal the cubes, fades the overlay out, counts down
 * DestroyTimer and pulses the cube colours.
 */
using System;
using UnityEngine;

public class Strip : MonoBehaviour
{
    public bool ValidStrip = true;
    public bool passedPlayer;
    
    public float Range = 0.1f;
    public float HueIncrease = 0.15f;

    /// <summary>
    /// Both colour arrays hold 64 entries, so StartupStrip and Update use Mathf.Min to stop at
    /// child 64.
    /// </summary>
    private Color[] CubeBaseColours = new Color[64];
    private Color[] CubeBrightColours = new Color[64];
    public Color OriginalColour;
    public Color ChargeStage;
    /// <summary>
    /// Per-cube direction flag: false lerps toward the base colour and true toward the bright one.
    /// </summary>
    private bool[] GoingUp = new bool[64];
    public float Speed = 0.05f;

    public bool Charging;
    public bool ChargeCubes;
    public int Position;
    /// <summary>
    /// -1 means no destroy is pending. A positive value counts down in Update, and the object is
    /// destroyed on the first frame it is at or below 0 but still above -1; setting it to 0
    /// destroys it on the next frame.
    /// </summary>
    public float DestroyTimer = -1.0f;

    public int StripsToCheck = 64;
    public bool AnimateStrip = true;
    public bool doUpdate=true;
    public STRIP_TYPE stripType;
    public GameObject ChargingStrip;

    public GameObject SpawnEffect;
    public AudioClip[] SpawnSounds;

    private float age=0;

    public enum STRIP_TYPE
    {
        PLATFORM,
        TRAP
    }

    public float velocityBoost = 0;
    public float accelerationModifier=0;

    // Start is called before the first frame update
    void Start()
    {
    }

    private GameObject SpawnedChargingStrip;

    /// <summary>
    /// Update only reactivates the overlay while Charging is true, so once both flags are cleared
    /// the overlay stays hidden.
    /// </summary>
    public void stopCharge()
    {
        Charging = false;
        ChargeCubes = false;
        if (SpawnedChargingStrip != null)
        {
            SpawnedChargingStrip.SetActive(false);
        }
    }

    public void reset()
    {
        passedPlayer = false;
        velocityBoost = 0;
        accelerationModifier = 0;
        DestroyTimer = -1.0f;
        age = 0;
        // The overlay is created once and parented to this strip, so later resets reuse it.
        if (SpawnedChargingStrip == null)
        {
            if (stripType == STRIP_TYPE.PLATFORM)
            {
                SpawnedChargingStrip = Instantiate(ChargingStrip, transform.position, transform.rotation);
                SpawnedChargingStrip.transform.parent = transform;
            }
        }

        // Alpha starts at zero so Update can fade the overlay in; a TRAP strip has no overlay.
        if (SpawnedChargingStrip != null)
        SpawnedChargingStrip.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

        Charging = true;
        ChargeCubes = false;
        ValidStrip = true;
        // Reactivates every child from index 15 onward.
        middleActive(true);
        if (stripType == STRIP_TYPE.PLATFORM)
        {
            // Hides every cube renderer except the overlay's, so cubes stay invisible until
            // FinishCharging re-enables them.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (SpawnedChargingStrip.gameObject!= transform.GetChild(i).transform.parent.gameObject &&transform.GetChild(i).gameObject != SpawnedChargingStrip.gameObject)
                {
                    transform.GetChild(i).gameObject.GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }


    public void middleActive(bool isActive)
    {
        for (int i = 15; i < transform.childCount; i++)
        {
   
                transform.GetChild(i).gameObject.SetActive(isActive);
        }
    }

    public void StartupStrip()
    {
        if (stripType == STRIP_TYPE.PLATFORM)
        {
            for (int i = 0; i < 64; i++)
            {
                // Each channel gets its own random offset: with Range 0.1 and r 0.5, base r lands
                // between 0.4 and 0.6.
                CubeBaseColours[i] = new Color(OriginalColour.r + UnityEngine.Random.Range(-Range, Range), OriginalColour.g + UnityEngine.Random.Range(-Range, Range), OriginalColour.b + UnityEngine.Random.Range(-Range, Range));
            }
            for (int i = 0; i < 64; i++)
            {
                // With HueIncrease 0.15, a base r of 0.45 gives a bright r of 0.60.
                CubeBrightColours[i] = new Color(CubeBaseColours[i].r + HueIncrease, CubeBaseColours[i].g + HueIncrease, CubeBaseColours[i].b + HueIncrease);
            }
            for (int i = 0; i < Mathf.Min(transform.childCount, 64); i++)
            {
                Renderer r = transform.GetChild(i).gameObject.GetComponent<Renderer>();
                // Each channel starts at its own random point between base and bright.
                r.material.color = new Color(CubeBaseColours[i].r + (UnityEngine.Random.Range(0.0f, 1.0f)) * (CubeBrightColours[i].r - CubeBaseColours[i].r), CubeBaseColours[i].g + (UnityEngine.Random.Range(0.0f, 1.0f)) * (CubeBrightColours[i].g - CubeBaseColours[i].g), CubeBaseColours[i].b + (UnityEngine.Random.Range(0.0f, 1.0f)) * (CubeBrightColours[i].b - CubeBaseColours[i].b));
                if(Charging)
                transform.GetChild(i).gameObject.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void FinishCharging()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.GetComponent<Renderer>().enabled = true;
        }
        Charging = false;
        // The integer Random.Range excludes its maximum, so the index always falls within
        // SpawnSounds.
        GetComponent<AudioSource>().PlayOneShot(SpawnSounds[(UnityEngine.Random.Range(0, SpawnSounds.Length))]);
    }


    // Update is called once per frame
    void Update()
    {
        if (!doUpdate)
        {
            return;
        }

        age += Time.deltaTime;
        if (!AnimateStrip)
        {
            return;
        }
        if (Charging && SpawnedChargingStrip!=null)
        {
            SpawnedChargingStrip.SetActive(true);
        }
        // Alpha rises by 1.6 per second, so it goes from 0 to 1 in about 0.63 s. On the next frame
        // FinishCharging runs.
        if (SpawnedChargingStrip != null && SpawnedChargingStrip.GetComponent<Renderer>().material.color.a < 1 && Charging)
        {
            SpawnedChargingStrip.GetComponent<Renderer>().material.color += new Color(0, 0, 0, 1.6f * Time.deltaTime);
        }
        else if (Charging) FinishCharging();
        else if (SpawnedChargingStrip != null && SpawnedChargingStrip.GetComponent<Renderer>().material.color.a > 0 && !Charging)
        {
            // After charging, alpha falls by 1.9 per second, about 0.53 s to reach 0. The next
            // frame deactivates the overlay.
            SpawnedChargingStrip.GetComponent<Renderer>().material.color -= new Color(0, 0, 0, 1.9f * Time.deltaTime);
        }
        else if (SpawnedChargingStrip != null) SpawnedChargingStrip.SetActive(false);
        if (DestroyTimer > 0)
            DestroyTimer -= Time.deltaTime;
        else if (DestroyTimer > -1)
            Destroy(this.gameObject);

        // Recomputed every frame, so added or removed children stay within the 64-entry arrays.
        StripsToCheck = Mathf.Min(transform.childCount, 64);
        if (stripType == STRIP_TYPE.PLATFORM)
        {     
            // Below 0.09 the pulsing stops; the default Speed of 0.05 never animates unless it is
            // raised.
            if (Speed < 0.09)
            {
                return;
            }
            for (int i = 0; i < StripsToCheck; i++)
            {
                // Red values are compared at two decimals, so 0.4951 and 0.5049 both round to 50
                // and flip the direction.
                if (Mathf.Round(transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color.r * 100) == Mathf.Round(CubeBaseColours[i].r * 100) || Mathf.Round(transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color.r * 100) == Mathf.Round(CubeBrightColours[i].r * 100))
                {
                    GoingUp[i] = !GoingUp[i];
                }

                if (!ChargeCubes)
                {
                    if (!GoingUp[i])
                    {
                        // PingPong keeps the lerp factor between 0 and a length drawn from 0.6–1.4
                        // × Speed. With Speed 0.1, each frame moves at most 14% of the way.
                        transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color = Color.Lerp(transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color, CubeBaseColours[i], Mathf.PingPong(Time.time, UnityEngine.Random.Range(Speed * 0.6f, Speed * 1.4f)));
                    }
                    else
                    {
                        transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color = Color.Lerp(transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color, CubeBrightColours[i], Mathf.PingPong(Time.time, UnityEngine.Random.Range(Speed * 0.6f, Speed * 1.4f)));
                    }
                }
                else
                {
                    // In ChargeCubes mode every cube drifts toward ChargeStage with a factor of at
                    // most 0.15.
                    transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color = Color.Lerp(transform.GetChild(i).gameObject.GetComponent<Renderer>().material.color, ChargeStage, Mathf.PingPong(Time.time, 0.15f));
                }

            }
        }
    }
}
