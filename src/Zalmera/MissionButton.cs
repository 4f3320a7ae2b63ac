/*
 * Launches the mission currently selected in screenChanger.numerator. A click closes the open
 * menu, starts the alarm if it is off, and shows the mission's garage panel. Depending on the
 * mission's scene type, it parks the fire truck and ambulance in the garage or outside, sets each
 * hose's x limits to match, restarts both ropes, and then goes to the Garage scene after 1 s. A
 * Helipad mission only switches to the Helipad scene after 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalmera
{
    public class MissionButton : MonoBehaviour
    {
        public GameObject missionOn;
        public GameObject missionOff;
        public ScreenChanging screenChanger;
        public Animator carAnimation;
        public FireAmbulanceTruck fireTruck;
        public FireAmbulanceTruck ambulanceTruck;
        public Transform garageParking;
        public Transform outsideParking;
        public AlarmButton allAlarmButton;
        public SpriteRenderer garagePic;
        /// <summary>
        /// In each limit pair, x is used as leftlimitX and y as rightlimitX. The garage pairs are
        /// set in the inspector, while the outside pairs are fixed in code.
        /// </summary>
        public Vector2 fireLimitsInGarage = new Vector2(440, 463);
        public Vector2 ambuLimitsInGarage = new Vector2(447.1f, 452.5f);
        Vector2 fireLimitsOutside = new Vector2(502.4f, 525.4f);
        Vector2 ambuLimitsOutside = new Vector2(509.6f, 515.0f);
        private PickController pc;
        private int random;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
            // Until the first click, the garage panel shows mission index 1, so missionsGarage
            // needs at least two entries.
            screenChanger.garagePanel.sprite = screenChanger.missionsGarage[1];
            screenChanger.garagePanelNumerator = 1;
        }

        private void HandleMouseDown()
        {
            if (MenuCanvas.Instance.MenuIsActive)
            {
                MenuCanvas.Instance.HideLayouts();
            }
            // The alarm's handler runs only while isOn is false.
            if (!allAlarmButton.isOn)
            {
                allAlarmButton.HandleMouseDown();
            }
            screenChanger.garagePanel.sprite = screenChanger.missionsGarage[screenChanger.numerator];
            screenChanger.garagePanelNumerator = screenChanger.numerator;

            // The Mission and Garage cases do the same thing: fire truck in the garage, ambulance
            // outside, garage picture shown. Exterior swaps the two trucks and hides the picture.
            // Scene types not handled here change only the garage panel.
            if (screenChanger.missionsScenes[screenChanger.numerator] == Scene.Type.Mission)
            {
                //Mission Scene
                //Fire into Garage
                fireTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = fireLimitsInGarage.x;
                fireTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = fireLimitsInGarage.y;
                // SetParent keeps the world position by default, so resetting localPosition to
                // zero is what snaps the truck onto the parking point.
                fireTruck.transform.SetParent(garageParking);
                fireTruck.transform.localPosition = Vector3.zero;
                garagePic.enabled = true;
                // setup runs after the move because the rope target is read from a world position
                // inside the truck.
                setup(fireTruck);

                //Ambu into Outside
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = ambuLimitsOutside.x;
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = ambuLimitsOutside.y;
                ambulanceTruck.transform.SetParent(outsideParking);
                ambulanceTruck.transform.localPosition = Vector3.zero;
                setup(ambulanceTruck);

                ScreenManager.Instance.GoToScene(Scene.Type.Garage, 1f);
            }
            else if (screenChanger.missionsScenes[screenChanger.numerator] == Scene.Type.Exterior)
            {
                //Fire into Outside
                fireTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = fireLimitsOutside.x;
                fireTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = fireLimitsOutside.y;
                fireTruck.transform.SetParent(outsideParking);
                fireTruck.transform.localPosition = Vector3.zero;
                garagePic.enabled = false;
                setup(fireTruck);
                //Ambu into Garage
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = ambuLimitsInGarage.x;
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = ambuLimitsInGarage.y;
                ambulanceTruck.transform.SetParent(garageParking);
                ambulanceTruck.transform.localPosition = Vector3.zero;
                setup(ambulanceTruck);

                ScreenManager.Instance.GoToScene(Scene.Type.Garage, 1f);
            }
            else if (screenChanger.missionsScenes[screenChanger.numerator] == Scene.Type.Garage)
            {
                //Fire into Garage
                fireTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = fireLimitsInGarage.x;
                fireTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = fireLimitsInGarage.y;
                fireTruck.transform.SetParent(garageParking);
                fireTruck.transform.localPosition = Vector3.zero;
                garagePic.enabled = true;
                setup(fireTruck);

                //Ambu into Outside
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().leftlimitX = ambuLimitsOutside.x;
                ambulanceTruck.GetComponentInChildren<LimitingTheHose>().rightlimitX = ambuLimitsOutside.y;
                ambulanceTruck.transform.SetParent(outsideParking);
                ambulanceTruck.transform.localPosition = Vector3.zero;
                setup(ambulanceTruck);

                ScreenManager.Instance.GoToScene(Scene.Type.Garage, 1f);
            }
            else if (screenChanger.missionsScenes[screenChanger.numerator] == Scene.Type.Helipad)
            {
                // The trucks are not moved for a Helipad mission.
                ScreenManager.Instance.GoToScene(Scene.Type.Helipad, 0.5f);
            }

        }

        /// <summary>
        /// Each vehicle needs a RopeController and an example component among its children. The
        /// rope first runs StartUp and is then moved to the world position of example.
        /// </summary>
        void setup(FireAmbulanceTruck vehicle)
        {
            vehicle.GetComponentInChildren<RopeController>().StartUp();
            vehicle.GetComponentInChildren<RopeController>().MoveRope(vehicle.GetComponentInChildren<example>().transform.position);
        }

    }
}
