using UnityEngine;

namespace Zalmera
{
    // Marks a protective suit's helmet worn by a figure.
    public class ProtectiveSuitHelmet : MonoBehaviour
    {
    }
}
