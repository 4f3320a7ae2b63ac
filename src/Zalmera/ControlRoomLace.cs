/*
 * Each click toggles the roof door. Opening activates every direct child of roofDoorOpened and
 * deactivates those of roofDoorClosed; closing does the reverse. isOpen starts false, so the first
 * click opens. The two parent objects themselves are never toggled.
 */
using UnityEngine;

namespace Zalmera
{
    public class ControlRoomLace : MonoBehaviour
    {
        public Transform roofDoorOpened;
        public Transform roofDoorClosed;
        private PickController pc;
        private bool isOpen;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
        }

        private void HandleMouseDown()
        {
            if (!isOpen)
            {

                // Enumerating a Transform visits only its direct children, not deeper descendants.
                foreach (Transform t in roofDoorOpened)
                {
                    t.transform.gameObject.SetActive(true);
                }
                foreach (Transform t in roofDoorClosed)
                {
                    t.transform.gameObject.SetActive(false);
                }
                isOpen = true;
            }
            else
            {

                foreach (Transform t in roofDoorOpened)
                {
                    t.transform.gameObject.SetActive(false);
                }
                foreach (Transform t in roofDoorClosed)
                {
                    t.transform.gameObject.SetActive(true);
                }
                isOpen = false;
            }

        }
    }
}
