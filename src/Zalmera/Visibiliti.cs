using System;
using UnityEngine;

namespace Zalmera
{
    // Watches a figure's spot: reports once after start whether it is on screen, then on each change.
    public class Visibiliti : MonoBehaviour
    {
        public Action<bool> OnVisibility;
        private bool reported;
        private bool visible;

        void Update()
        {
            bool now = MenuCanvas.Instance.OnScreen(transform.position);
            if (reported && now == visible)
                return;
            reported = true;
            visible = now;
            if (OnVisibility != null)
                OnVisibility(now);
        }
    }
}
