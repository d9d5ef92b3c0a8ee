/*
 * Destroys its own GameObject on the first frame the ParticleSystem on that object is no longer
 * alive. If Awake finds no ParticleSystem, it never destroys anything.
 */
using UnityEngine;

namespace SolneNo.Effect
{
    public class AutoDestroyParticleEffect : MonoBehaviour
    {
        private ParticleSystem particle;

        void Awake()
        {
            particle = GetComponent<ParticleSystem>();
        }

        void Update()
        {
            if (particle != null)
            {
                if (!particle.IsAlive())
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
