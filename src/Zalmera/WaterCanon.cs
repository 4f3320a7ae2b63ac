/*
 * Each mouse-down reported by the object's PickController toggles the water jet; NoWater turns the
 * jet off, empties the particles and resets isCalled, and it can also be called from outside.
 */
using UnityEngine;

namespace Zalmera
{
    public class WaterCanon : MonoBehaviour
    {
        public ParticleSystem water;
        public bool isCalled;
        private PickController pc;

        void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
        }

        void HandleMouseDown()
        {
            isCalled = !isCalled;
            if (isCalled)
                water.Play();
            else
                NoWater();
        }

        public void NoWater()
        {
            isCalled = false;
            water.Stop();
            water.Clear();
        }
    }
}
