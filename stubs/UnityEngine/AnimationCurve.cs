// Stand-in for UnityEngine's AnimationCurve and Keyframe: keys joined by straight lines, held flat outside them.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        Keyframe[] sorted;

        public AnimationCurve(params Keyframe[] keys)
        {
            sorted = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (sorted.Length == 0) return 0f;
            if (time <= sorted[0].time) return sorted[0].value;
            for (int i = 1; i < sorted.Length; i++)
            {
                Keyframe a = sorted[i - 1], b = sorted[i];
                // Straight line between keys; Unity eases through them along Hermite tangents,
                // zero for keys built this way.
                if (time < b.time) return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return sorted[sorted.Length - 1].value;
        }
    }
}
