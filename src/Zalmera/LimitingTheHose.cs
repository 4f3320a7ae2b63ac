/*
 * Clamps the object's x between leftlimitX and rightlimitX every frame. While it sits in a slot
 * under a figure, it also subscribes to that figure's OnMouseDown, so pressing the figure discards
 * the item. It unsubscribes when the item is removed or discarded.
 */
using UnityEngine;

namespace Zalmera
{
    public class LimitingTheHose : MonoBehaviour
    {
        public float leftlimitX;
        public float rightlimitX;
        private PickController pc, charPc;

        void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnWasAccepted += HandleWasAccepted;
            pc.OnWasRemoved += HandleLeftHolder;
            pc.OnWasDiscarded += HandleLeftHolder;
        }

        void Update()
        {
            Vector3 p = transform.position;
            p.x = Mathf.Clamp(p.x, leftlimitX, rightlimitX);
            transform.position = p;
        }

        void HandleWasAccepted(Container con)
        {
            // Only a slot somewhere under a CharController links the figure's press.
            CharController c = con.GetComponentInParent<CharController>();
            if (c)
            {
                charPc = c.GetComponent<PickController>();
                charPc.OnMouseDown += HandleMouseDownChar;
            }
        }

        void HandleLeftHolder(Container con)
        {
            if (charPc)
                charPc.OnMouseDown -= HandleMouseDownChar;
            charPc = null;
        }

        public void HandleMouseDownChar()
        {
            // Discarding fires OnWasDiscarded, which runs HandleLeftHolder and removes this
            // subscription.
            GetComponentInParent<Container>().Discard(pc);
        }
    }
}
