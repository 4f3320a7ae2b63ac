using UnityEngine;

namespace Zalmera
{
    // Each tap, or a call of HandleMouseDown, plays the open or the close animation in turn.
    public class ToggleAnimation : MonoBehaviour
    {
        public Animator Anim;
        public string AnimatinName1, AnimatinName2;
        public bool closed = true;

        void Start()
        {
            if (Anim == null)
                Anim = GetComponent<Animator>();
            PickController pc = GetComponent<PickController>();
            if (pc)
                pc.OnMouseDown += HandleMouseDown;
        }

        public void HandleMouseDown()
        {
            closed = !closed;
            Anim.Play(closed ? AnimatinName2 : AnimatinName1);
        }
    }
}
