/*
 * Runs a countdown, shown as a radial fill and a whole-second label, while CountDown is set. When
 * time runs out, it explodes the player through GameManager on the same object and stops counting.
 * It then opens a panel through the ScreenManager. While CountDown is clear, the timer is reset to
 * m_SetTime every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RadialProgBar : MonoBehaviour
{


    public bool CountDown;
    public Animator AnimationThing;
    public Transform m_ProgressBar;
    public Transform m_Text;
    public float m_SetTime;
    private float m_StartTime;


    [SerializeField, Range(0, 1)]
    private float m_CurrentAmount;

    void Awake()
    {
        m_StartTime = m_SetTime;
    }


    public void ResetBool()
    {
        CountDown = false;
    }
	
	// Update is called once per frame
	void Update ()
    {

        if (CountDown == true)
        {

            m_StartTime -= Time.deltaTime;
            if (m_StartTime <= 0)
            {
                GetComponent<GameManager>().ExplodeThePlayer();
                CountDown = false;
                // The next frame overwrites this with m_SetTime, since CountDown is now false.
                m_StartTime = 5;
                GetComponent<GameManager>().ScreenManager.GetComponent<ScreenManager>().OpenPanel(AnimationThing);
            }
            
            if (m_StartTime >= 0)
            {
                // With m_SetTime 10, 6 s left and a 0.02 s frame, the fill is (6 - 0.02 - 0.5) /
                // 10 = 0.548.
                m_CurrentAmount = ((m_StartTime - Time.deltaTime - 0.5f) / m_SetTime) * 1f; //what is the actual value
                m_ProgressBar.GetComponent<Image>().fillAmount = m_CurrentAmount; //update UI bar with the fill
                m_Text.GetComponent<TextMeshProUGUI>().text = m_StartTime.ToString("0");
            }
            else
            {
                if (m_StartTime <= 0)
                {
                    m_ProgressBar.GetComponent<Image>().fillAmount = 0;
                }

                m_Text.GetComponent<TextMeshProUGUI>().text = "0";

            }
            

            
        }

        else if (CountDown == false)
        {
            m_StartTime = m_SetTime;
        }




    }
}
