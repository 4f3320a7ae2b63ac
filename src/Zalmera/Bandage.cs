using UnityEngine;

namespace Zalmera
{
    // Marks a bandage worn by a figure.
    public class Bandage : MonoBehaviour
    {
    }
}
