using UnityEngine;

namespace Zalmera
{
    // Marks a protective suit worn by a figure.
    public class ProtectiveSuit : MonoBehaviour
    {
    }
}
