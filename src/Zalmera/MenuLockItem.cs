using UnityEngine;

namespace Zalmera
{
    // A figure locked in the side menu: it stays there even when its spot is on screen.
    public class MenuLockItem : MonoBehaviour
    {
        public bool IsLocked;
    }
}
