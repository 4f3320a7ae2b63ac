using UnityEngine;

namespace Zalmera
{
    // The lever of a garage door: a tap, or a call of HandleMouseDown, opens or closes the door with its sound.
    public class GarageDoorLever : MonoBehaviour
    {
        public Animator Anim;
        public string AnimatinName1, AnimatinName2;
        public AudioClip sound1;
        public bool closed = true;
        private AudioController ac;

        void Start()
        {
            PickController pc = GetComponent<PickController>();
            if (pc)
                pc.OnMouseDown += HandleMouseDown;
            if (sound1)
                ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1.name, 1, false, transform, true);
        }

        public void HandleMouseDown()
        {
            closed = !closed;
            Anim.Play(closed ? AnimatinName2 : AnimatinName1);
            if (ac)
                ac.Play();
        }
    }
}
