using UnityEngine;

namespace Zalmera
{
    // The helicopter's button: each tap takes off or lands.
    public class FlyButton : MonoBehaviour
    {
        public bool isInAir;

        void Start()
        {
            GetComponent<PickController>().OnMouseDown += HandleMouseDown;
        }

        void HandleMouseDown()
        {
            isInAir = !isInAir;
        }
    }
}
