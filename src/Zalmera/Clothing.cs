using UnityEngine;

namespace Zalmera
{
    // The outfit drawn on a figure: its sprite follows the figure's stance.
    public class Clothing : MonoBehaviour
    {
        public Sprite Standing;
        public Sprite Sitting;
        public Sprite Sleeping;

        public void StanceChanged()
        {
            CharController.StanceTypes stance = GetComponentInParent<CharController>().CurrentStance;
            GetComponent<SpriteRenderer>().sprite = stance == CharController.StanceTypes.SITTING ? Sitting
                : stance == CharController.StanceTypes.SLEEPING ? Sleeping : Standing;
        }
    }
}
