/*
 * Toggles a room light from the wall switch or from any chandelier in the list. All of them feed
 * one handler, and switchOn.enabled holds the shared state, so every click flips the same light.
 * The optional click sound is created without looping.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zalmera
{
    public class LightSwitchController : MonoBehaviour
    {
        public SpriteRenderer switchOn;
        public SpriteRenderer switchOff;
        public SpriteRenderer light;
        public List<PickController> chandeliers;
        public AudioClip sound1;

        private PickController pc;
        private AudioController ac1;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
            foreach (PickController chandelier in chandeliers)
            {
                chandelier.OnMouseDown += HandleMouseDown;
            }


            if (sound1)
            {
                ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1.0f, false, transform, false);
            }
        }

        private void HandleMouseDown()
        {
            // A visible switchOn sprite goes with the light being off. The click then shows
            // switchOff and turns the light on, and the next click reverses both.
            if (switchOn.enabled)
            {
                ac1?.Play();
                switchOn.enabled = false;
                switchOff.enabled = true;
                light.enabled = true;
            }
            else
            {
                ac1?.Play();
                switchOn.enabled = true;
                switchOff.enabled = false;
                light.enabled = false;
            }
        }
    }
}
