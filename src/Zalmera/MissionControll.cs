/*
 * Holds inspector-set mission data: the current vehicle kind and an array of entries, each with
 * blinking sprites, a vehicle, starting and target scene types, and a house sprite and position;
 * Start does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera {
    public class MissionControll : MonoBehaviour {
        public enum VehicleType {
            Chopper,
            Firetruck,
            Ambulance
        }

        public VehicleType currentVehicle;


        [System.Serializable]
        public class Missions {
            public List<Sprite> blinkingSprites;
            public Transform vehicle;
            public Scene.Type startingRoom;
            public Scene.Type goToScene;
            public Sprite houseSprite;
            public Vector2 housePosition;
        }

        public Missions[] missions;

        // Use this for initialization
        void Start() {

        }
    }
}
