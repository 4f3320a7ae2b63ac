using System;
using UnityEngine;

namespace Zalmera
{
    // Tells listeners when a figure starts and stops being dragged.
    public class EventsManager : MonoBehaviour
    {
        public static EventsManager Instance;
        public Action<bool> OnCharacterDragState;

        void Awake()
        {
            Instance = this;
        }

        public void TriggerCharacterDragState(bool dragging)
        {
            if (OnCharacterDragState != null)
                OnCharacterDragState(dragging);
        }
    }
}
