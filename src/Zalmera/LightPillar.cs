/*
 * Tappable light that breaks after a set number of taps and repairs itself 25 seconds later. The
 * tap that counts clickCount down to zero shows the broken sprite, hides the light and spawns an
 * effect at the pointer; 0.1 seconds later TurnOff closes the ToggleAnimation, and WorkingAgain
 * restores the light and the count.
 */
using UnityEngine;

namespace Zalmera {
    public class LightPillar : MonoBehaviour {
        public SpriteRenderer spriteRenderer;
        public SpriteRenderer lightSr;

        public ParticleSystem effect;


        public AudioClip switchSound;
        public AudioClip brakeSound;
        public float xRotation;

        /// <summary>
        /// Must start at 1 or more, because the countdown only checks for exactly zero.
        /// </summary>
        public int clickCount;

        bool isWorking = true;
        private int clickCountOnStart;

        private PickController pc;
        private ToggleAnimation ta;
        // Use this for initialization
        void Start() {
            ta = GetComponent<ToggleAnimation>();
            clickCountOnStart = clickCount;
            // Replaces the inspector value with the first SpriteRenderer found on this object or
            // its children.
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
        }

        private void HandleMouseDown() {
            if (isWorking) {
                // With clickCount 3, taps one and two play switchSound and tap three breaks the
                // light; taps while broken are ignored.
                clickCount -= 1;
                if (clickCount == 0) {
                    spriteRenderer.enabled = true;
                    isWorking = false;
                    lightSr.enabled = false;

                    Invoke("WorkingAgain", 25f);
                    if (null != effect) {
                        effect.GetComponent<ParticleSystemRenderer>().sortingOrder = spriteRenderer.sortingOrder + 1;
                        effect.GetComponent<ParticleSystemRenderer>().sortingLayerName = spriteRenderer.sortingLayerName;
                        Object.Instantiate(effect, new Vector3(InputManager.Instance.GetMousePosition.x,
                            InputManager.Instance.GetMousePosition.y, 0), Quaternion.Euler(xRotation, 0, 0), transform);

                        SoundManager.Instance.Play(SoundManager.SoundType.Effect, brakeSound.name);
                    }
                    Invoke("TurnOff", .1f);
                    
                }
                else {
                    SoundManager.Instance.Play(SoundManager.SoundType.Effect, switchSound.name);
                }
            }
        }

        void WorkingAgain() {
            isWorking = true;
            lightSr.enabled = true;
            clickCount = clickCountOnStart;
            spriteRenderer.enabled = false;
        }
        void TurnOff() {
            if (!ta.closed) {
                ta.HandleMouseDown();
            }
        }
    }
}
