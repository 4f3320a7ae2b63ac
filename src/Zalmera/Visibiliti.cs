using System;
using System.Collections;
using UnityEngine;

namespace Zalmera
{
    // Watches a figure's spot: reports once after start whether it is on screen, then on each change.
    // A spot switched off counts as hidden once that frame's scripts have run; off and on again within the frame reports nothing.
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
            Report(now);
        }

        void OnDisable()
        {
            if (reported && visible)
                MenuCanvas.Instance.StartCoroutine(HiddenAtEndOfFrame());
        }

        IEnumerator HiddenAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            if (visible && !gameObject.activeInHierarchy)
                Report(false);
        }

        void Report(bool now)
        {
            visible = now;
            if (OnVisibility != null)
                OnVisibility(now);
        }
    }
}
