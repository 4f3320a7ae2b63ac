/*
 * Moves a food item through raw, half-cooked and fully cooked sprites, and sets how it sits in the
 * containers it is put into. Start caches the components, keeps FoodElement disabled until cooking
 * finishes, and subscribes to PickController and FoodElement events. A grill calls StartAnimation,
 * and each sprite step then follows the one before it after 2 s. Removing the item from a grill or
 * microwave socket cancels any steps still pending.
 */
using UnityEngine;

namespace Zalmera
{
    public class Bbq : MonoBehaviour
    {
        public Sprite halfCooked;
        public Sprite fullCooked;
        private PickController pc;
        private SpriteRenderer sr;
        private Sprite firstSprite;
        private FoodElement fe;

        private void Start()
        {
            pc = GetComponent<PickController>();
            sr = GetComponentInChildren<SpriteRenderer>();
            fe = GetComponent<FoodElement>();
            // FoodElement stays disabled until ChangeSprite1 turns it on, so "enabled" works as
            // the fully-cooked flag, and Grill reads that flag to decide whether to start cooking.
            fe.enabled = false;
            firstSprite = sr.sprite;

            pc.OnWasRemoved += HandleRemoved;
            pc.OnWasAccepted += HandleWasAccepted;
            fe.OnConsumed += HandleOnConsumed;

            // transform.parent must exist here; an item that starts inside a Container is raised
            // to local y 0.405.
            if (transform.parent.GetComponent<Container>() != null)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 0.405f, transform.localPosition.z);
            }
        }

        public void StartAnimation()
        {
            // Cooking resumes from the current sprite. From raw, the half-cooked sprite shows at 2
            // s and the full one at 4 s; from half-cooked, it goes straight to full at 2 s.
            if (sr.sprite == firstSprite)
            {
                Invoke("ChangeSprite", 2.0f);
            }
            else
            {
                Invoke("ChangeSprite1", 2.0f);
            }
        }

        private void ChangeSprite()
        {
            sr.sprite = halfCooked;
            Invoke("ChangeSprite1", 2.0f);
        }
        private void ChangeSprite1()
        {
            sr.sprite = fullCooked;
            // Turning FoodElement on marks the item as done, so a later grill placement does not
            // cook it again.
            fe.enabled = true;

        }

        private void HandleRemoved(Container con)
        {
            // Only a grill or microwave socket interrupts cooking. The sprite already reached
            // stays, so the next StartAnimation continues from that stage.
            if (con.tagName == TagName.Grill || con.tagName == TagName.MicrowaveSocket)
            {
                StopCooking();
                CancelInvoke();
            }

        }
        public void StopCooking()
        {
            // The call with no argument cancels every pending Invoke on this behaviour, named
            // steps included.
            CancelInvoke();
            CancelInvoke("ChangeSprite1");
            CancelInvoke("ChangeSprite");
        }
        private void HandleWasAccepted(Container con)
        {
            // Any container other than untagged, right hand, trash can or plate lowers an item in
            // state 0 or 1 to local y 0.05 and tilts it to -18 degrees.
            if (con.tagName != TagName.Untagged && con.tagName != TagName.CharHandR && con.tagName != TagName.TrashCan && con.tagName != TagName.Plate)
            {
                if (fe.currentState <= 1)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0.05f, transform.localPosition.z);
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, -18);
                }
            }
            // When held or untagged, an item in state 1 gets the fixed local offset (0.15, -0.14).
            if (con.tagName == TagName.Untagged || con.tagName == TagName.CharHandR)
            {
                if (fe.currentState == 1)
                {
                    transform.localPosition = new Vector3(0.15f, -0.14f, transform.localPosition.z);
                }
            }
        }
        private void HandleOnConsumed()
        {
            if (fe.currentState == 1)
            {
                // The collider shapes change first and RecalculateBounds runs after them, so it
                // works from the new sizes.
                GetComponent<PolygonCollider2D>().offset = new Vector2(GetComponent<PolygonCollider2D>().offset.x, -0.15f);
                GetComponent<BoxCollider2D>().size = new Vector2(0.86f, 0.6f);
                pc.RecalculateBounds();
                // The ground angle of -18 matches the tilt given to the item when it is placed in
                // a container.
                GetComponent<RotateOnGroundHit>().adjustHeight = 0;
                GetComponent<RotateOnGroundHit>().angleOnGround = -18;
            }
        }

        private void HandleWasDiscarded(Container con)
        {

        }
    }
}
