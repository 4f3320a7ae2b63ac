/*
 * Each frame, a press picks the topmost PickController under the pointer and calls its Press;
 * while the button stays down its Hold runs; on release its Release runs. held is cleared before
 * Release is called.
 */
using UnityEngine;

namespace Zalmera
{
    // Reads the pointer each frame and drives the PickController pressed under it.
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance;
        private PickController held;

        /// <summary>
        /// The z of Input.mousePosition is dropped; callers compare this point directly with world
        /// positions.
        /// </summary>
        public Vector2 GetMousePosition => Input.mousePosition;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            Vector2 p = GetMousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                held = PickController.At(p);
                if (held)
                    held.Press(p);
            }
            else if (held && Input.GetMouseButton(0))
                held.Hold(p);
            // An if rather than an else-if, so a press and a release in the same frame still reach
            // Release.
            if (held && Input.GetMouseButtonUp(0))
            {
                PickController released = held;
                held = null;
                released.Release(p);
            }
        }
    }
}
