/*
 * Switches a binocular between its shelf, in-hand and worn looks by toggling sprite renderers in
 * response to PickController events. Picking it up shows the in-hand sprite with lenses. Putting
 * it in a character's glasses slot shows eyes and pupils and starts the blinking child. Leaving
 * that slot, by removal or by discard, brings the lenses back and stops the blinking. Being held
 * or set down untagged shows the shelf sprite, mirrored when in the right hand.
 */
using UnityEngine;

namespace Zalmera
{
    public class Binocular : MonoBehaviour
    {
        public SpriteRenderer onShelf;
        public SpriteRenderer inHand;
        public SpriteRenderer lenses;
        public SpriteRenderer eyes;
        public SpriteRenderer pupils;

        private PickController pc;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
            pc.OnWasAccepted += HandleWasAccepted;
            pc.OnWasRemoved += HandleWasRemoved;
            // Discard uses the removal handler, so leaving the glasses slot either way resets the
            // worn look.
            pc.OnWasDiscarded += HandleWasRemoved;

        }

        private void HandleMouseDown()
        {
            // Clears any mirroring left over from being held in the right hand.
            transform.localScale = Vector3.one;
            onShelf.enabled = false;
            inHand.enabled = true;
            lenses.enabled = true;
        }

        private void HandleWasAccepted(Container con)
        {
            if (con.tagName == TagName.CharGlasses)
            {
                // The container must have a CharController parent. If that character's hat slot
                // holds a Helmet of type Pilot or Vizor, the item in the hat slot is discarded;
                // other helmets and other hats stay.
                if (!con.GetComponentInParent<CharController>().Hat.container.IsEmpty)
                {
                    if (con.GetComponentInParent<CharController>().Hat.container.GetComponentInChildren<Helmet>())
                    {
                        if (con.GetComponentInParent<CharController>().Hat.container.GetComponentInChildren<Helmet>().helmetType == Helmet.HelmType.Pilot || con.GetComponentInParent<CharController>().Hat.container.GetComponentInChildren<Helmet>().helmetType == Helmet.HelmType.Vizor)
                        {
                            con.GetComponentInParent<CharController>().Hat.container.Discard(con.GetComponentInParent<CharController>().Hat.container.GetComponentInChildren<PickController>());
                        }
                    }
                }

                // The binocular sits at a fixed offset inside the slot; eyes and pupils replace
                // the lenses.
                transform.localPosition = new Vector3(0, -0.43f, 0);
                eyes.enabled = true;
                pupils.enabled = true;
                lenses.enabled = false;
                pc.GetComponentInChildren<BinocularBlinking>().StartBlinking();
            }
            else if (con.tagName == TagName.Untagged || con.tagName == TagName.CharHandR)
            {

                inHand.enabled = false;
                onShelf.enabled = true;
                lenses.enabled = false;
                // In the right hand the x scale flips to -1, giving (-1, 1, 1); an untagged
                // container restores (1, 1, 1).
                transform.localScale = con.tagName == TagName.CharHandR ? new Vector3(-1, 1, 1) : Vector3.one;
            }
            else if (con.tagName == TagName.ShelfItem && Scene.Type.ControlRoom == ScreenManager.Instance.SelectedScene)
            {
                inHand.enabled = false;
                onShelf.enabled = true;
                lenses.enabled = false;
            }
        }

        private void HandleWasRemoved(Container con)
        {
            if (con.tagName == TagName.CharGlasses)
            {
                eyes.enabled = false;
                pupils.enabled = false;
                lenses.enabled = true;
                pc.GetComponentInChildren<BinocularBlinking>().StopBlinking();
            }
        }

        private void HandleMouseUp()
        {
            // With no Container among its parents, it falls back to the shelf look.
            if (pc.GetComponentInParent<Container>() == null)
            {
                onShelf.enabled = true;
                inHand.enabled = false;
                lenses.enabled = false;
            }
        }

        private void HandleDiscard(Container con)
        {
            if (con.tagName == TagName.CharGlasses)
            {
                onShelf.enabled = true;
                inHand.enabled = false;
                lenses.enabled = false;
                eyes.enabled = false;
                pupils.enabled = false;
            }
        }
    }
}
