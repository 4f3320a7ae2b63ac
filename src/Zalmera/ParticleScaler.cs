using UnityEngine;

namespace Zalmera
{
    // Sizes the fire's particles by particleScale.
    public class ParticleScaler : MonoBehaviour
    {
        public float particleScale = 1;

        void Update()
        {
            transform.localScale = Vector3.one * Mathf.Max(0, particleScale);
        }
    }
}
