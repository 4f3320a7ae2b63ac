/*
 * Holds items placed into a slot. Receive fires the slot's OnReceivedObject before the item's
 * OnWasAccepted, and the item's event fires only if it is still parented here. Take fires
 * OnRemovedObject and then the item's OnWasRemoved, or its OnWasDiscarded when discarding.
 * PickController reads Accepts while an item is dragged over or dropped on a slot.
 */
using System;
using UnityEngine;

namespace Zalmera
{
    // A slot that items are dropped into: it parents them at dropPoint and tells both sides.
    public class Container : MonoBehaviour
    {
        public Action<PickController> OnReceivedObject;
        public Action<PickController> OnRemovedObject;
        public TagName tagName;
        public bool DoNotAcceptAnything;
        public bool AcceptMultipleObj;
        public Vector2 dropPoint;

        public bool IsEmpty
        {
            get
            {
                // Only direct children count, so an item nested deeper does not make the slot
                // full.
                foreach (Transform t in transform)
                    if (t.GetComponent<PickController>())
                        return false;
                return true;
            }
        }

        internal bool Accepts
        {
            // DoNotAcceptAnything overrides everything; AcceptMultipleObj accepts even when the
            // slot is already full.
            get { return !DoNotAcceptAnything && (AcceptMultipleObj || IsEmpty); }
        }

        public void Receive(PickController p)
        {
            p.transform.SetParent(transform);
            p.transform.localPosition = dropPoint;
            // A frozen layer makes PickController.SetSpritesSortingOrders leave the item's sorting
            // as it is after the drop.
            p.onFreezeLayer = true;
            OnReceivedObject?.Invoke(p);
            // A handler may already have discarded it again.
            if (p.transform.parent == transform)
                p.OnWasAccepted?.Invoke(this);
        }

        public void Discard(PickController pc)
        {
            Take(pc, true);
        }

        internal void Take(PickController pc, bool discard)
        {
            // The item is moved to the scene root.
            pc.transform.SetParent(null);
            // Only a discard hands the item back to physics; a plain Take during a drag leaves the
            // kinematic flag set by PickController.Hold.
            if (discard && pc.RigidbodyObj)
                pc.RigidbodyObj.isKinematic = false;
            OnRemovedObject?.Invoke(pc);
            (discard ? pc.OnWasDiscarded : pc.OnWasRemoved)?.Invoke(this);
        }
    }
}
