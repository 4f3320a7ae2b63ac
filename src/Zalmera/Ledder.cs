/*
 * Toggles a ladder between closed and open on each click. A click disables the ladder's own
 * collider, flips closed, plays the matching Animator state and runs a one-second coroutine. The
 * coroutine rotates two child transforms between 0 and 6 degrees on z and shifts the bucket
 * container's drop point. The collider is re-enabled 0.2 seconds after the motion ends.
 */
using System.Collections;
using UnityEngine;

namespace Zalmera
{
    public class Ledder : MonoBehaviour
    {
        public Animator Anim;
        public string AnimatinName1;
        public string AnimatinName2;
        public Transform ledder;
        public BoxCollider2D bucketContainer;
        public AudioClip sound1 = null;
        PickController pc;
        AudioController ac1;
        public bool closed = true;

        void Start()
        {
            pc = GetComponent<PickController>();
            if(Anim == null)
            {
                Anim = GetComponent<Animator>();
            }
            pc.OnMouseDown += HandleMouseDown;
            // The audio controller is created once and replayed on every toggle; without sound1 no
            // controller exists and toggles are silent.
            if (sound1)
                ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, false, transform, true);
        }

        public void HandleMouseDown()
        {
            if (closed)
            {
                GetComponent<BoxCollider2D>().enabled = false;
                closed = false;
                Anim.Play(AnimatinName1);
                StartCoroutine(LederAnimationUp());
            }
            else
            {
                GetComponent<BoxCollider2D>().enabled = false;
                closed = true;
                Anim.Play(AnimatinName2);
                StartCoroutine(LederAnimationDown());
            }
        }

        IEnumerator LederAnimationUp()
        {
            // The bucket's collider is off while the ladder rises and back on at the end, and
            // lowering leaves it enabled.
            bucketContainer.enabled = false;
            Vector3 start = new Vector3(0, 0, 0);
            Vector3 endPos = new Vector3(0, 0, 6);
            float endTime = Time.time + 1f;
            if (ac1 != null)
                ac1.Play();
            // Raising lowers the drop point by 1.71662 and lowering raises it by the same amount,
            // so each open and close pair leaves it unchanged.
            bucketContainer.GetComponent<Container>().dropPoint = bucketContainer.GetComponent<Container>().dropPoint - new Vector2(0, 1.71662f);
            while(endTime > Time.time)
            {
                // 1 - (endTime - Time.time) climbs from 0 to 1 over the second. Half a second in,
                // t = 0.5, so the first child is at 3 degrees and the deeper child at -3.
                ledder.GetChild(0).localEulerAngles = Vector3.Lerp(start, endPos, 1f - (endTime - Time.time));
                ledder.GetChild(0).GetChild(0).GetChild(0).localEulerAngles = Vector3.Lerp(start, -endPos, 1f - (endTime - Time.time));
                yield return null;
            }
            bucketContainer.enabled = true;
            Invoke("enableBoxCollider", 0.2f);
        }
        IEnumerator LederAnimationDown()
        {
            Vector3 start = new Vector3(0, 0, 6);
            Vector3 endPos = new Vector3(0, 0, 0);
            float endTime = Time.time + 1f;
            if (ac1 != null)
                ac1.Play();
            bucketContainer.GetComponent<Container>().dropPoint = bucketContainer.GetComponent<Container>().dropPoint + new Vector2(0, 1.71662f);
            while (endTime > Time.time)
            {
                ledder.GetChild(0).localEulerAngles = Vector3.Lerp(start, endPos, 1f - (endTime - Time.time));
                ledder.GetChild(0).GetChild(0).GetChild(0).localEulerAngles = Vector3.Lerp(-start, endPos, 1f - (endTime - Time.time));
                yield return null;
            }
            Invoke("enableBoxCollider", 0.2f);
        }

        void enableBoxCollider()
        {
            GetComponent<BoxCollider2D>().enabled = true;
        }
    }
}
