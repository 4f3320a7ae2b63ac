/*
 * Moves a cloud left by a random 0.001–0.01 units each frame, not scaled by deltaTime. Once x
 * passes -2.3, the cloud wraps to startingX and calling Start again picks a new speed.
 */
using UnityEngine;

namespace Zalmera
{
    public class CloudMotion : MonoBehaviour
    {
        private float speed;
        public float startingX = 29.1f;

        private void Start()
        {
            speed = Random.Range(0.001f, 0.01f);
        }

        private void Update()
        {
            transform.localPosition -= new Vector3(speed, 0f, 0f);
            if (transform.localPosition.x < -2.3f)
            {
                transform.localPosition = new Vector3(startingX, transform.localPosition.y, transform.localPosition.z);
                Start();
            }
        }
    }
}
