/*
 * Per-effect offsets. EffectManager reads renderTextureCameraPosition to place the render-texture
 * camera.
 */
using UnityEngine;

namespace SolneNo.Effect
{
    public class EffectProperty : MonoBehaviour
    {
        public Vector3 renderTextureCameraPosition = new Vector3(0, 0, -5);
        public Vector3 InMatchPosition = Vector3.zero;
    }
}
