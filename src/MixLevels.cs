/*
 * Switches the audio mixer between snapshots: lowpass on and off blend over 0.33 seconds, in-game
 * over 0.9 seconds, and an unassigned snapshot leaves the call doing nothing.
 */
using UnityEngine.Audio;
using UnityEngine;

public class MixLevels : MonoBehaviour
{
   public AudioMixerSnapshot m_LowpassOn;
   public AudioMixerSnapshot m_LowpassOff;
   public AudioMixerSnapshot m_InGame;

    public void LowpassOn() {
        if (m_LowpassOn) {
            m_LowpassOn.TransitionTo(.33f);
        } else {
            return;
        }
    }
    public void LowpassOff() {
        if (m_LowpassOff) {
            m_LowpassOff.TransitionTo(.33f);
        } else {
            return;
        }
    }

    public void InGame() {
        if (m_InGame) {
            m_InGame.TransitionTo(0.9f);
        } else {
            return;
        }
    }
}
