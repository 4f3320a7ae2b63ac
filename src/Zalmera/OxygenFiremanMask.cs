using UnityEngine;

namespace Zalmera
{
    // Marks the fireman's oxygen mask, which helmets leave on the face.
    public class OxygenFiremanMask : MonoBehaviour
    {
    }
}
