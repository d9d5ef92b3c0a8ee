/*
 * Links a cached effect's name to its RenderTexture and effect GameObject, and destroys both
 * together.
 */
using UnityEngine;

namespace SolneNo.Effect
{
    public class EffectRenderTexture
    {
        public string name;
        public RenderTexture renderTex;
        public GameObject effectGO;

        public EffectRenderTexture(string name, RenderTexture renderTex, GameObject effectGO)
        {
            this.name = name;
            this.renderTex = renderTex;
            this.effectGO = effectGO;
        }

        /// <summary>
        /// Skips whichever part is already null or destroyed. Destroying effectGO also removes the
        /// camera that EffectManager parented under it.
        /// </summary>
        public void DestroyEffect()
        {
            if (renderTex != null)
            {
                Object.Destroy(renderTex);
            }

            if (effectGO != null)
            {
                Object.Destroy(effectGO);
            }
        }
    }
}
