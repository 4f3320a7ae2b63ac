/*
 * Declares a component with no fields or methods.
 */
using UnityEngine;

namespace Zalmera
{
    public class example : MonoBehaviour
    {
    }
}
