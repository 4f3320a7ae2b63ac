using UnityEngine;

namespace Zalmera
{
    // The emotion panel: shows the faces for the selected figure and puts the chosen one on its eyes.
    public class EmotionManager : MonoBehaviour
    {
        public static EmotionManager Instance;
        public GameObject emotionUI;
        public Sprite[] faces;
        public CharController selectedCharacter;

        void Awake()
        {
            Instance = this;
        }

        public void PopulateEmotion()
        {
            emotionUI.SetActive(true);
        }

        public void ChangeFace(int index)
        {
            selectedCharacter.GetComponentInChildren<EyeBlinking>(true).GetComponent<SpriteRenderer>().sprite = faces[index];
        }

        public void HideEmotionUI()
        {
            emotionUI.SetActive(false);
        }
    }
}
