/*
 * Each click flips isOn and plays "Lower" when it becomes true and "Upper" when it becomes false.
 * isOn starts false, so the first click lowers.
 */
using UnityEngine;

namespace Zalmera
{
    public class Chair : MonoBehaviour
    {
        private PickController pc;
        private bool isOn;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
        }

        private void HandleMouseDown()
        {
            if (!isOn)
            {
                isOn = !isOn;
                pc.GetComponent<Animator>().Play("Lower");
            }
            else
            {
                isOn = !isOn;
                pc.GetComponent<Animator>().Play("Upper");
            }

        }
    }
}
