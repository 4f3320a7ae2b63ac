using UnityEngine;

namespace Zalmera
{
    // Marks a figure's face-mask slot (its object carries the Container).
    public class MaskOnChar : MonoBehaviour
    {
    }
}
