/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zalmera
{
    public class FollowMouseFiretruckBucket : MonoBehaviour
    {
    }
}
