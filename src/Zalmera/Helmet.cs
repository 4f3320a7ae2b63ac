/*
 * Adjusts a helmet's placement and the character's other head slots when it is put on or taken
 * off. Pilot and visor helmets empty the glasses slot and lock it while worn, and removal or
 * discard unlocks it. Any hat-slot drop onto a real character also throws off a worn mask unless
 * that mask is the oxygen fireman mask. Each helmet type gets its own offset, and a normal helmet
 * has its own scale and offset in a locker.
 */
using System;
using UnityEngine;

namespace Zalmera
{
    public class Helmet : MonoBehaviour
    {
        public enum HelmType
        {
            Normal,
            Vizor,
            Pilot,
            Viking
        }
        public HelmType helmetType;

        PickController pc;

        void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnWasAccepted += HandleWasAccepted;
            pc.OnMouseDown += HandleMouseDown;
            pc.OnWasRemoved += HandleWasRemoved;
            pc.OnWasDiscarded += HandleWasRemoved;
        }

        void HandleMouseDown()
        {
            // Among the hat-slot poses only the Viking helmet changes scale, so it needs resetting
            // when picked up again.
            if (helmetType == HelmType.Viking)
            {
                transform.localScale = Vector3.one;
            }
        }
        
        void HandleWasAccepted(Container con)
        {
            // Only the hat slot triggers these changes; other containers reach only the locker
            // branch below.
            if(con.tagName == TagName.CharHat)
            {
                if(helmetType == HelmType.Pilot || helmetType == HelmType.Vizor)
                {
                    // The glasses slot is locked only when it held something, so an empty slot
                    // stays open.
                    if(!con.GetComponentInParent<CharController>().Glasess.container.IsEmpty)
                    {
                        con.GetComponentInParent<CharController>().Glasess.container.Discard(con.GetComponentInParent<CharController>().Glasess.container.GetComponentInChildren<PickController>());
                        con.GetComponentInParent<CharController>().Glasess.container.DoNotAcceptAnything = true;
                    }
                }
                if(helmetType == HelmType.Vizor)
                {
                    transform.localPosition = new Vector3(0f, -0.24f, transform.localPosition.z);
                }
                else if(helmetType == HelmType.Pilot)
                {
                    transform.localPosition = new Vector3(0f, -0.7f, transform.localPosition.z);
                }
                else if (helmetType == HelmType.Viking)
                {
                    // NONE characters wear the Viking helmet at full size, 0.25 up. Every other
                    // type wears it at 0.9 scale, 0.10 up.
                    if (con.GetComponentInParent<CharController>().CharType == CharController.CharacterType.NONE) 
                    {
                        transform.localScale = Vector3.one;
                        transform.localPosition = new Vector3(0f, 0.25f, transform.localPosition.z);
                    }
                    else
                    {
                        transform.localScale = new Vector3(0.9f, 0.9f, 1);
                        transform.localPosition = new Vector3(0f, 0.10f, transform.localPosition.z);

                    }
                    
                }
                // Dummies are skipped. For other characters the mask is discarded only when the
                // mask slot is occupied and holds no OxygenFiremanMask.
                if(!con.GetComponentInParent<CharController>().isDummy && !con.GetComponentInParent<CharController>().GetComponentInChildren<MaskOnChar>().GetComponent<Container>().IsEmpty && con.GetComponentInParent<CharController>().GetComponentInChildren<MaskOnChar>().GetComponentInChildren<OxygenFiremanMask>() == null)
                {
                    con.GetComponentInParent<CharController>().GetComponentInChildren<MaskOnChar>().GetComponent<Container>().Discard(con.GetComponentInParent<CharController>().GetComponentInChildren<MaskOnChar>().GetComponent<Container>().GetComponentInChildren<PickController>());
                }
            }
            if(helmetType == HelmType.Normal && con.tagName == TagName.Locker)
            {
                transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                // In a locker the x offset depends on the current scene: 0.15 in the control room
                // and 0.05 elsewhere.
                if (ScreenManager.Instance.SelectedScene == Scene.Type.ControlRoom)
                {
                    transform.localPosition = new Vector3(0.15f, transform.localPosition.y, transform.localPosition.z);
                }
                else
                {
                    transform.localPosition = new Vector3(0.05f, transform.localPosition.y, transform.localPosition.z);
                }
            }
        }
        

        void HandleWasRemoved(Container con)
        {
            if(con.tagName == TagName.CharHat)
            {
                // The glasses slot is unlocked whether or not acceptance locked it.
                if(helmetType == HelmType.Pilot || helmetType == HelmType.Vizor)
                {
                    con.GetComponentInParent<CharController>().Glasess.container.DoNotAcceptAnything = false;
                }
            }
        }
    }
}
