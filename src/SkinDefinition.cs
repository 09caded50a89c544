/*
 * Holds one skin's settings in a serializable SkinData. SkinManager loads these as a list from
 * JSON, and PlayerData indexes them by position. The SkinPack colours paint the cube's strips, the
 * start and end colours tint the background, and RequiredAchievements gate unlocking.
 */
using UnityEngine;

[SelectionBase]
public class SkinDefinition : MonoBehaviour {

    public SkinData skinData = new SkinData();

    [System.Serializable]
    public class SkinData {

        public int skinId;

        public string Name;

        public string Description;

        public int Cost;

        public bool randomColourOrder;

        public float baseColourRange, colourShimmerRange;

        public float border;

        public float cameraEffect;

        public float backgroundEffect;

        public Color startColour;
        public Color endColour;

        public float shimmerSpeed;

        public Color[] SkinPack;
        public RequiredAchievement[] RequiredAchievements;

        public bool isMystery;
    }
}
