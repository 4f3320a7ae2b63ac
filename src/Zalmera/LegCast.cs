using UnityEngine;

namespace Zalmera
{
    // Marks a leg cast worn by a figure.
    public class LegCast : MonoBehaviour
    {
    }
}
