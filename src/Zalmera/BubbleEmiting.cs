using UnityEngine;

namespace Zalmera
{
    // Marks a figure's bubble emitter.
    public class BubbleEmiting : MonoBehaviour
    {
    }
}
