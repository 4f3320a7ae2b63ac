/*
 * Holds one sprite, NormalEyes, and has no behaviour.
 */
using UnityEngine;

namespace Zalmera
{
    public class Emotion : MonoBehaviour
    {
        public Sprite NormalEyes;
    }
}
