using System.Collections;
using UnityEngine;

namespace Zalmera
{
    // Keeps which place of the station is shown; GoToScene changes it, after a delay if given.
    public class ScreenManager : MonoBehaviour
    {
        public static ScreenManager Instance;
        public Scene.Type SelectedScene;

        void Awake()
        {
            Instance = this;
        }

        public void GoToScene(Scene.Type scene, float delay = 0)
        {
            if (delay <= 0)
                SelectedScene = scene;
            else
                StartCoroutine(GoLater(scene, delay));
        }

        IEnumerator GoLater(Scene.Type scene, float delay)
        {
            yield return new WaitForSeconds(delay);
            SelectedScene = scene;
        }
    }
}
