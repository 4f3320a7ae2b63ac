using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
    // Keeps the figures of the scene; every non-dummy figure registers itself at start.
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;
        public List<CharController> allCharacters = new List<CharController>();

        void Awake()
        {
            Instance = this;
        }
    }
}
