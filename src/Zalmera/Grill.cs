/*
 * Runs a grill container that cooks the item it receives. 2 s after placement the looping sound
 * starts and the coal shows. At 4 s the coal burns and the item's Bbq starts its own steps, and
 * smoke follows 3 s later. Lifting the item stops the sound, smoke and pending steps, then cools
 * down: plain coal after 2 s, hidden after 4 s.
 */
using UnityEngine;
using System.Collections;

namespace Zalmera
{
    public class Grill : MonoBehaviour
    {
        public Sprite burningCoal;
        public SpriteRenderer sr;
        public ParticleSystem ps;
        public AudioClip sound1;

        private Container con;
        private Sprite coal;
        private AudioController ac;

        private void Start()
        {
            con = GetComponent<Container>();
            coal = sr.sprite;
            con.OnReceivedObject += HandleOnReceivedObject;
            con.OnRemovedObject += HandleOnRemovedObject;

            if (sound1)
            {
                // The sound loops and is attached to the grill's parent transform.
                ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1.0f, true, transform.parent.transform, true);
            }
        }

        private void HandleOnReceivedObject(PickController pc)
        {
            // The item must have a FoodElement. Cooking starts only while it is disabled, meaning
            // the item is not yet fully cooked.
            // A cool-down still running from a lift is stopped first.
            if (!pc.GetComponent<FoodElement>().enabled)
            {
                StopAllCoroutines();
                // The received item must carry a Bbq component, which is looked up when the
                // coroutine reaches its end.
                StartCoroutine(StartCooking(pc));
            }

        }

        IEnumerator StartCooking(PickController pc)
        {
            yield return new WaitForSeconds(2f);
            ac?.Play();
            sr.enabled = true;
            yield return new WaitForSeconds(2f);
            sr.sprite = burningCoal;
            Invoke("StartSmoke", 3f);
            // Bbq adds its own 2 s steps, so a raw item turns half-cooked 6 s after placement (2 +
            // 2 + 2) and fully cooked at 8 s.
            pc.GetComponent<Bbq>().StartAnimation();
        }

        private void HandleOnRemovedObject(PickController pc)
        {
            ac?.Stop();
            // CancelInvoke drops a pending StartSmoke, and StopAllCoroutines ends StartCooking; an
            // item lifted within 4 s therefore never gets StartAnimation.
            CancelInvoke();
            StopAllCoroutines();
            ps.Stop();
            StartCoroutine(StopCooking());
        }

        IEnumerator StopCooking()
        {
            yield return new WaitForSeconds(2f);
            sr.sprite = coal;
            yield return new WaitForSeconds(2f);
            sr.enabled = false;
        }
        void StartSmoke()
        {
            ps.Play();
        }
    }
}
