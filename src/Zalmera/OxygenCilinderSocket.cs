using UnityEngine;

namespace Zalmera
{
    // Marks a figure's oxygen cylinder slot (its object carries the Container).
    public class OxygenCilinderSocket : MonoBehaviour
    {
    }
}
