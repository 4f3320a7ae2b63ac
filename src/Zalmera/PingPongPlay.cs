using UnityEngine;

namespace Zalmera
{
    // Swings its object to and fro while the figure is held, and straightens it on release.
    public class PingPongPlay : MonoBehaviour
    {
        public float angle = 8f;
        public float period = 0.6f;
        private float heldFor = -1;

        public void CharDrag()
        {
            heldFor = 0;
        }

        public void CharMouseUp()
        {
            heldFor = -1;
            transform.localRotation = Quaternion.identity;
        }

        void Update()
        {
            if (heldFor < 0)
                return;
            heldFor += Time.deltaTime;
            transform.localEulerAngles = new Vector3(0, 0, angle * Mathf.Sin(heldFor * 2 * Mathf.PI / period));
        }
    }
}
