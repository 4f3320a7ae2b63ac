/*
 * Spreads its child segments evenly on the line from itself to a world point; StartUp must run
 * before MoveRope, because StartUp fills the segment array.
 */
using UnityEngine;

namespace Zalmera
{
    public class RopeController : MonoBehaviour
    {
        private Transform[] segments;

        public void StartUp()
        {
            segments = new Transform[transform.childCount];
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = transform.GetChild(i);
                segments[i].localPosition = Vector3.zero;
            }
        }

        public void MoveRope(Vector3 worldPos)
        {
            for (int i = 0; i < segments.Length; i++)
            {
                // Segment i sits at fraction (i+1)/n, so with four segments the fractions are
                // 0.25, 0.5, 0.75 and 1, and the last segment lands on worldPos.
                segments[i].position = Vector3.Lerp(transform.position, worldPos, (i + 1f) / segments.Length);
            }
        }
    }
}
