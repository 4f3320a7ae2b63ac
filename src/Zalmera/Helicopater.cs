using UnityEngine;

namespace Zalmera
{
    // The helicopter; figures riding it are not stored in the menu while it flies.
    public class Helicopater : MonoBehaviour
    {
        public FlyButton flyButton;
    }
}
