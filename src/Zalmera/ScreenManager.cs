using System.Collections;
using UnityEngine;

namespace Zalmera
{
    // Keeps which place of the station is shown; GoToScene changes it, after a delay if given, and moves the camera
    // there (places: one position per Scene.Type; the camera keeps its z).
    public class ScreenManager : MonoBehaviour
    {
        public static ScreenManager Instance;
        public Scene.Type SelectedScene;
        public Transform mainCamera;
        public Vector2[] places;

        void Awake()
        {
            Instance = this;
        }

        public void GoToScene(Scene.Type scene, float delay = 0)
        {
            if (delay <= 0)
                Show(scene);
            else
                StartCoroutine(GoLater(scene, delay));
        }

        IEnumerator GoLater(Scene.Type scene, float delay)
        {
            yield return new WaitForSeconds(delay);
            Show(scene);
        }

        void Show(Scene.Type scene)
        {
            if (scene == SelectedScene)
                return;
            SelectedScene = scene;
            Vector2 place = places[(int)scene];
            mainCamera.position = new Vector3(place.x, place.y, mainCamera.position.z);
        }
    }
}
