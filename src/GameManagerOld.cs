/*
 * Runs a pillar-hopping round in which the player is placed above a center pillar with up to four
 * neighbour pillars around it in Pillars. A jump through MoveCharacter makes the chosen neighbour
 * the new center and starts a 1.3 second fall phase, during which every neighbour sinks with
 * growing speed. When the fall timer runs out, Update calls RecreatePillars once to spawn a fresh
 * random set 15 units below the center. Those pillars then rise at SpeedModifier units per second
 * until the next jump, which keys w, d, s and a allow only onto a neighbour lower than the center.
 */
using UnityEngine;

public class GameManagerOld : MonoBehaviour
{

    public GameObject CenterPillar;
    public GameObject PillarObject;
    public Transform Player;
    public GameObject Camera;
    /// <summary>
    /// Seconds left in the fall phase; it starts at 0, so pillars rise from the first frame until a
    /// jump sets it to 1.3.
    /// </summary>
    private float FallTimer;
    /// <summary>
    /// Sink speed during the fall phase; at 60 frames per second each frame multiplies it by about
    /// 1.03, so over 1.3 seconds it grows from 3 to about 30.
    /// </summary>
    private float FallSpeed;
    /// <summary>
    /// Rise speed in units per second once the fall ends; each rebuild adds 2, giving 7, 9, 11 and
    /// so on.
    /// </summary>
    private float SpeedModifier = 5;

    private bool ResetPillars;

    public Color CenterPillarColour;

    /// <summary>
    /// Slot 0 is at +z (w), 1 at +x (d), 2 at -z (s), 3 at -x (a); null marks an empty slot.
    /// </summary>
    public GameObject[] Pillars = new GameObject[4];
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void RecreatePillars()
    {
        // Clearing the flag first makes Update call this only once per jump.
        ResetPillars = false;
        SpeedModifier += 2;
        for (int i = 0; i < Pillars.Length; i++)
        {
            if (Pillars[i] != null)
            {
                // The old center sits in the chosen slot and is destroyed here, while the new
                // center is not in the array and survives.
                Destroy(Pillars[i]);
            }
        }
        int[] PillarsSpawn = new int[4];
        // Redraws until at least one slot is set, so a round never ends without a neighbour; each
        // draw is all zero with chance 1 in 16.
        while(PillarsSpawn[0] + PillarsSpawn[1] + PillarsSpawn[2] + PillarsSpawn[3] == 0)
        {
            for (int i = 0; i < Pillars.Length; i++)
            {
                int rnd = Random.Range(0, 2);
                PillarsSpawn[i] = rnd;
            }
        }
        for(int i=0; i<Pillars.Length;i++)
        {
            if(PillarsSpawn[i] == 1)
            {
                if (i == 0)
                {
                    // Each neighbour starts 15 units below the center and one unit away along its
                    // axis.
                    Pillars[i] = Instantiate(PillarObject, new Vector3(CenterPillar.transform.position.x, CenterPillar.transform.position.y - 15, CenterPillar.transform.position.z + 1), transform.rotation);
                }
                if(i ==1)
                {
                    Pillars[i] = Instantiate(PillarObject, new Vector3(CenterPillar.transform.position.x + 1, CenterPillar.transform.position.y - 15, CenterPillar.transform.position.z), transform.rotation);
                }
                if(i== 2)
                {
                    Pillars[i] = Instantiate(PillarObject, new Vector3(CenterPillar.transform.position.x, CenterPillar.transform.position.y - 15, CenterPillar.transform.position.z - 1), transform.rotation);
                }
                if(i == 3)
                {
                    Pillars[i] = Instantiate(PillarObject, new Vector3(CenterPillar.transform.position.x - 1, CenterPillar.transform.position.y - 15, CenterPillar.transform.position.z), transform.rotation);
                }

            }
        }
    }

    /// <summary>
    /// Swaps the chosen pillar into the center and puts the old center into its slot, so the old
    /// one is destroyed on the next rebuild. Until that rebuild no further jump is taken.
    /// </summary>
    public void MoveCharacter(GameObject Pillar, int PillarPosition)
    {
        // Blocks a second jump until the rebuild has run.
        if (ResetPillars) return;
        ResetPillars = true;
        GameObject SelectedPillar = CenterPillar;
        FallSpeed = 3;
        FallTimer = 1.3f;
        Debug.Log(Pillar);
        CenterPillar = Pillar;
        Pillars[PillarPosition] = SelectedPillar;
        // The player is set 26 units above the new center.
        Player.transform.position = new Vector3(CenterPillar.transform.position.x, CenterPillar.transform.position.y + 26, CenterPillar.transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {

        // The lerp factor ping-pongs between 0 and 0.05, so each frame the center moves at most 5
        // percent of the remaining gap toward CenterPillarColour and fades in over many frames.
        CenterPillar.GetComponent<Renderer>().material.color = Color.Lerp(CenterPillar.GetComponent<Renderer>().material.color, CenterPillarColour, Mathf.PingPong(Time.time, 0.05f));
        if (FallTimer <= 0)
        {
            if (ResetPillars == true)
            {
                RecreatePillars();
            }
            for (int i = 0; i < Pillars.Length; i++)
            {
                if(Pillars[i] != null)
                {
                    Pillars[i].transform.position = new Vector3(Pillars[i].transform.position.x, Pillars[i].transform.position.y + (SpeedModifier * Time.deltaTime), Pillars[i].transform.position.z);
                }
            }
        }else
        {
            FallTimer -= Time.deltaTime;
            FallSpeed += FallSpeed * 1.80f * Time.deltaTime;
            for (int i = 0; i < Pillars.Length; i++)
            {
                if(Pillars[i] != null)
                {
                    Pillars[i].transform.position = new Vector3(Pillars[i].transform.position.x, Pillars[i].transform.position.y - (FallSpeed * Time.deltaTime), Pillars[i].transform.position.z);
                }
            }
        }


        // The y check means a jump is only taken onto a pillar still lower than the center.
        if (Input.GetKeyDown("w") && Pillars[0] != null)
        {
            if(Pillars[0].transform.position.y < CenterPillar.transform.position.y)
            {
                MoveCharacter(Pillars[0], 0);
            }

        }
        if (Input.GetKeyDown("d") && Pillars[1] != null)
        {
            if (Pillars[1].transform.position.y < CenterPillar.transform.position.y)
            {
                MoveCharacter(Pillars[1], 1);
            }
        }
        if (Input.GetKeyDown("s") && Pillars[2] != null)
        {
            if (Pillars[2].transform.position.y < CenterPillar.transform.position.y)
            {
                MoveCharacter(Pillars[2], 2);
            }
        }
        if (Input.GetKeyDown("a") && Pillars[3] != null)
        {            
            if (Pillars[3].transform.position.y < CenterPillar.transform.position.y)
            {
                MoveCharacter(Pillars[3], 3);
            }
        }
    }
}
