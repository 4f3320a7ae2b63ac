/*
 * Shows whether the phone container is empty. When the item is removed, indicatorOn is activated
 * and indicatorOff deactivated; when an item is received, the reverse happens. Until the first
 * event, the indicators keep whatever state the scene gave them.
 */
using UnityEngine;

namespace Zalmera
{
    public class PhoneIndicator : MonoBehaviour
    {
        public GameObject indicatorOn;
        public GameObject indicatorOff;
        private Container cont;

        private void Start()
        {
            cont = GetComponent<Container>();
            cont.OnRemovedObject += HandleObjectRemoved;
            cont.OnReceivedObject += HandleObjectReceived;
        }

        private void HandleObjectRemoved(PickController pc)
        {
            indicatorOn.SetActive(true);
            indicatorOff.SetActive(false);
        }

        private void HandleObjectReceived(PickController pc)
        {
            indicatorOn.SetActive(false);
            indicatorOff.SetActive(true);
        }
    }
}
