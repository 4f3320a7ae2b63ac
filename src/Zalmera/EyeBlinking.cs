/*
 * Blink reads the sprite showing when it starts as the open eyes, then repeats: wait interval,
 * show ClosedEyes, wait closedTime, show the open eyes again. With the defaults, the eyes close
 * for 0.15 s every 3.15 s. Enable restarts the loop; Disable stops it wherever it stands.
 */
using System.Collections;
using UnityEngine;

namespace Zalmera
{
    // Blinks the eyes while enabled: every interval the sprite shows ClosedEyes for a moment.
    public class EyeBlinking : MonoBehaviour
    {
        public Sprite ClosedEyes;
        public float interval = 3f;
        public float closedTime = 0.15f;

        public void Enable()
        {
            StopAllCoroutines();
            StartCoroutine(Blink());
        }

        public void Disable()
        {
            StopAllCoroutines();
        }

        IEnumerator Blink()
        {
            SpriteRenderer eyes = GetComponent<SpriteRenderer>();
            Sprite open = eyes.sprite;
            while (true)
            {
                yield return new WaitForSeconds(interval);
                eyes.sprite = ClosedEyes;
                yield return new WaitForSeconds(closedTime);
                eyes.sprite = open;
            }
        }
    }
}
