using UnityEngine;

namespace SimpleAnimation
{
    /// <summary>
    /// A short scale and fade set in the inspector, evaluated at a normalised time from 0 to 1.
    /// </summary>
    [System.Serializable]
    public class SimpleAnimationProperty
    {
        public float duration = 0.3f;
        public Transform target;
        public Vector3 fromScale = Vector3.zero;
        public Vector3 toScale = Vector3.one;
        public CanvasGroup canvasGroup;
        public float fromAlpha = 0f;
        public float toAlpha = 1f;

        public void EvaluateAnimation(float t)
        {
            t = Mathf.Clamp01(t);
            if (target != null)
            {
                target.localScale = fromScale + (toScale - fromScale) * t;
            }
            if (canvasGroup != null)
            {
                canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, t);
            }
        }
    }
}
