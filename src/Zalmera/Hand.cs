/*
 * Reads the item held in each hand as the first PickController found on that Container or below
 * it, or null when there is none.
 */
using UnityEngine;

namespace Zalmera
{
    public class Hand : MonoBehaviour
    {
        public Container leftHand;
        public Container rightHand;

        public PickController leftHandItem { get { return leftHand.GetComponentInChildren<PickController>(); } }
        public PickController rightHandItem { get { return rightHand.GetComponentInChildren<PickController>(); } }
    }
}
