/*
 * Sets the sibling TrailRenderer's sorting layer to sortingLayerName, "BackEffect" by default,
 * once in Awake. Changes to the field after Awake are not applied.
 */
using UnityEngine;

namespace SolneNo.Effect
{
    public class TrailRendererSortingLayerHandler : MonoBehaviour
    {
        private TrailRenderer trailRenderer;
        public string sortingLayerName = "BackEffect";

        void Awake()
        {
            trailRenderer = GetComponent<TrailRenderer>();
            if (trailRenderer != null)
            {
                trailRenderer.sortingLayerName = sortingLayerName;
            }
        }
    }
}
