/*
 * Sends the vehicle in the garage slot out on a randomly chosen mission when this object is
 * tapped. A tap locks input and menus and starts OpenGarageDoor, which waits, reads the scene type
 * of the current garage slot and runs one of three branches: a cat or dog prop, an ambulance
 * character with a bicycle, or fire props. Each branch opens the garage door, plays the exit
 * animation, moves the truck under carAnimation, builds one of three house layouts and switches to
 * the mission scene. It then runs CameraFollow and setupHose together until stopCoroutine, invoked
 * 1.5 seconds later, ends both and gives control back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera {
    public class LetGoToMission : MonoBehaviour {
        /// <summary>
        /// Garage slot holding the current vehicle; it is searched each time for the ladder,
        /// bucket, truck door, siren and truck components, and its own Animator plays "GoOut".
        /// </summary>
        public Transform carPlace;
        /// <summary>
        /// Plays "FirstMove" on departure; its first child becomes the truck's new parent, so the
        /// truck rides that animation.
        /// </summary>
        public Animator carAnimation;
        public GameObject cat;
        public GameObject dog;
        public GameObject skateBoardPart1;
        public GameObject skateBoardPart2;
        public GameObject bicycle;
        /// <summary>
        /// Camera transform slid by CameraFollow and shifted down by the menu height when the menu
        /// is shown.
        /// </summary>
        public Transform came;
        public SpriteRenderer house;
        /// <summary>
        /// Indexed 0 to 2 by the SetupHouse methods, so it needs at least three sprites.
        /// </summary>
        public List<Sprite> houeseSprites;
        public SpriteRenderer rightSideBush;
        /// <summary>
        /// Parent of every spawned prop; each prop's position is set again in this parent's local
        /// space after Instantiate.
        /// </summary>
        public Transform missionAssets;
        public ScreenChanging screenChanger;

        public GameObject trash;

        public GameObject walker;
        public CharController kid;
        public CharController grandma;
        public CharController mom;

        /// <summary>
        /// Most recently spawned prop; each one is also appended to spwnedObjects.
        /// </summary>
        public GameObject spwnedObj;

        public GameObject fire;

        public List<GameObject> spwnedObjects;

        public GarageDoorLever garageDoor;

        public GameObject dummyPick;
        public GameObject backResetButton;

        /// <summary>
        /// Parent for the ambulance character during a mission; the character is placed at local
        /// (8.4, 4) under it.
        /// </summary>
        public Transform missionCollider;

        private PickController pc;
        private Transform truck;
        /// <summary>
        /// Variant from Random.Range(0, 3); the integer overload excludes the maximum, so it is 0,
        /// 1 or 2 and each if-chain covers every value.
        /// </summary>
        private int randomM;

        /// <summary>
        /// Left (x) and right (y) hose limits for the Mission and Garage branches: 20 units wide,
        /// against 5.4 for the ambulance pair below.
        /// </summary>
        private Vector2 fireLimitsOnMission = new Vector2(569.1f, 589.1f);
        private Vector2 ambulanceLimitsOnMission = new Vector2(575.3f, 580.7f);
        /// <summary>
        /// Subscribes to the tap event of the PickController on this object; without that component
        /// the += throws.
        /// </summary>
        void Start() {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
        }

        private void HandleMouseDown() {
            // The tap collider stays off until the departure ends (stopCoroutine, or the end of
            // OpenGarageDoor when no mission starts), so taps meanwhile cannot start a second one.
            GetComponent<BoxCollider2D>().enabled = false;
            carPlace.GetComponentInChildren<EnableLightsAndSiren>().GoOnMissionWithAlarm();
            dummyPick.SetActive(true);
            backResetButton.SetActive(false);
            MenuCanvas.Instance.HideLayouts();
            Giftbar.Instance.gameObject.SetActive(false);
            StartCoroutine(OpenGarageDoor());
        }

        /// <summary>
        /// Calls setup now and every 0.01 seconds by starting a fresh copy of itself after each
        /// wait; the chain ends only when stopCoroutine calls StopAllCoroutines.
        /// </summary>
        IEnumerator setupHose() {
            setup();
            yield return new WaitForSeconds(.01f);          //Координаты гибкого шланга нужно обновлять постоянно пока выезжает машина, для этого этот счетчик
            StartCoroutine(setupHose());
        }
        /// <summary>
        /// Invoked by name 1.5 seconds after a branch starts the car, so renaming it breaks the
        /// Invoke string with no compile error. It undoes the tap-time locks, and StopAllCoroutines
        /// ends the setupHose chain; CameraFollow lasts one second and has already finished.
        /// </summary>
        void stopCoroutine() {
            MenuCanvas.Instance.isCameraMoving = false;             //Пока идет миссия камера от пользователя закреплена, для возможности движения нужно остановить миссию
            backResetButton.SetActive(true);
            GetComponent<BoxCollider2D>().enabled = true;
            dummyPick.SetActive(false);

            StopAllCoroutines();
        }
        void setup() {
            if (ScreenManager.Instance.SelectedScene == Scene.Type.Mission) { //Если мы перешли контринтуитивно из миссии в меню во время миссии - хоз или пожарка не будут вставать на место
                // Runs every 0.01 seconds while the car drives out: restarts the rope and pulls
                // its end to the current position of the example component's transform.
                var rope = carAnimation.GetComponentInChildren<RopeController>();
                rope.StartUp();
                rope.MoveRope(carAnimation.GetComponentInChildren<example>().transform.position);
            }
        }

        /// <summary>
        /// Variants 0 and 2 spawn the cat prefab and variant 1 the dog prefab, each at its own spot
        /// for its house layout.
        /// </summary>
        void SetupPetMission0() {
            SetupHouse0();
            // Instantiate with a parent reads this position in world space, so the next line sets
            // it again as a local position under missionAssets.
            spwnedObj = Instantiate(cat, new Vector3(21.82f, 11.43f, -1f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(21.82f, 11.43f, -1f);
            spwnedObjects.Add(spwnedObj);
        }
        void SetupPetMission1() {
            SetupHouse1();
            spwnedObj = Instantiate(dog, new Vector3(29f, 13f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(29f, 13f, 0f);
            spwnedObjects.Add(spwnedObj);
        }
        void SetupPetMission2() {
            SetupHouse2();
            spwnedObj = Instantiate(cat, new Vector3(29.5f, 12.58f, -1f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(29.5f, 12.58f, -1f);
            spwnedObjects.Add(spwnedObj);
        }

        /// <summary>
        /// The three ambulance variants differ only in character (kid, grandma, mom) and house
        /// layout; all show trash and spawn the bicycle at the same local spot.
        /// </summary>
        void SetupAmbulance0() {
            // The character stays hidden until OpenGarageDoor shows it again after the scene
            // change.
            kid.visibilityObject.SetActive(false);
            SetupHouse0();
            currentChar = kid;

            trash.SetActive(true);
            spwnedObj = Instantiate(bicycle, new Vector3(32.5f, 2.22f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(32.5f, 2.22f, 0f);
            spwnedObjects.Add(spwnedObj);
            // Runs the character's LimitingTheHose tap handler only when it has that child.
            if (kid.GetComponentInChildren<LimitingTheHose>() != null) {
                kid.GetComponentInChildren<LimitingTheHose>().HandleMouseDownChar();
            }

            // OpenGarageDoor sets this same parent and local (8.4, 4) again after the scene
            // switch; SavedPos takes x and y from here but z from the controller's world position.
            kid.visibilityObject.transform.SetParent(missionCollider);
            kid.visibilityObject.transform.localPosition = new Vector3(8.4f, 4, kid.visibilityObject.transform.localPosition.z);
            kid.SavedPos = new Vector3(8.4f, 4, kid.transform.position.z);

            // Makes this character the EmotionManager selection before refreshing the emotions and
            // setting its face.
            EmotionManager.Instance.selectedCharacter = kid;
            EmotionManager.Instance.PopulateEmotion();
            EmotionManager.Instance.ChangeFace(5);
        }
        void SetupAmbulance1() {
            grandma.visibilityObject.SetActive(false);
            SetupHouse1();
            currentChar = grandma;

            trash.SetActive(true);
            spwnedObj = Instantiate(bicycle, new Vector3(32.5f, 2.22f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(32.5f, 2.22f, 0f);
            spwnedObjects.Add(spwnedObj);
            if (grandma.GetComponentInChildren<LimitingTheHose>() != null) {
                grandma.GetComponentInChildren<LimitingTheHose>().HandleMouseDownChar();
            }

            grandma.visibilityObject.transform.SetParent(missionCollider);
            grandma.visibilityObject.transform.localPosition = new Vector3(8.4f, 4, grandma.visibilityObject.transform.localPosition.z);
            grandma.SavedPos = new Vector3(8.4f, 4, grandma.transform.position.z);

            EmotionManager.Instance.selectedCharacter = grandma;
            EmotionManager.Instance.PopulateEmotion();
            EmotionManager.Instance.ChangeFace(5);
        }
        void SetupAmbulance2() {
            mom.visibilityObject.SetActive(false);
            SetupHouse2();
            currentChar = mom;

            trash.SetActive(true);
            spwnedObj = Instantiate(bicycle, new Vector3(32.5f, 2.22f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(32.5f, 2.22f, 0f);
            spwnedObjects.Add(spwnedObj);
            if (mom.GetComponentInChildren<LimitingTheHose>() != null) {
                mom.GetComponentInChildren<LimitingTheHose>().HandleMouseDownChar();
            }

            mom.visibilityObject.transform.SetParent(missionCollider);
            mom.visibilityObject.transform.localPosition = new Vector3(8.4f, 4, mom.visibilityObject.transform.localPosition.z);
            mom.SavedPos = new Vector3(8.4f, 4, mom.transform.position.z);

            EmotionManager.Instance.selectedCharacter = mom;
            EmotionManager.Instance.PopulateEmotion();
            EmotionManager.Instance.ChangeFace(5);
        }

        /// <summary>
        /// Variant 0 places three fire props; variants 1 and 2 place two each.
        /// </summary>
        void SetupFireExtinguish0() {
            SetupHouse0();
            spwnedObj = Instantiate(fire, new Vector3(27.74f, 12.36f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(27.74f, 12.36f, 0f);
            spwnedObjects.Add(spwnedObj);
            spwnedObj = Instantiate(fire, new Vector3(32.32f, 10.02f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(32.32f, 10.02f, 0f);
            spwnedObjects.Add(spwnedObj);
            spwnedObj = Instantiate(fire, new Vector3(36f, 7.28f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(36f, 7.28f, 0f);
            spwnedObjects.Add(spwnedObj);
        }
        void SetupFireExtinguish1() {
            SetupHouse1();
            spwnedObj = Instantiate(fire, new Vector3(27.74f, 10.46f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(27.74f, 10.46f, 0f);
            spwnedObjects.Add(spwnedObj);
            spwnedObj = Instantiate(fire, new Vector3(36.55f, 11.16f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(36.55f, 11.16f, 0f);
            spwnedObjects.Add(spwnedObj);
        }
        void SetupFireExtinguish2() {
            SetupHouse2();
            spwnedObj = Instantiate(fire, new Vector3(28.32f, 11.86f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(28.32f, 11.86f, 0f);
            spwnedObjects.Add(spwnedObj);
            spwnedObj = Instantiate(fire, new Vector3(36f, 8.85f, 0f), Quaternion.identity, missionAssets);
            spwnedObj.transform.localPosition = new Vector3(36f, 8.85f, 0f);
            spwnedObjects.Add(spwnedObj);
        }
        /// <summary>
        /// All layouts share x 31.95; layout 2 sits higher at y 9.78 instead of 9.32, and only
        /// layout 1 hides the right-hand bush.
        /// </summary>
        void SetupHouse0() {
            house.sprite = houeseSprites[0];
            house.transform.localPosition = new Vector3(31.95f, 9.32f, 0f);
            rightSideBush.enabled = true;
        }
        void SetupHouse1() {
            house.sprite = houeseSprites[1];
            house.transform.localPosition = new Vector3(31.95f, 9.32f, 0f);
            rightSideBush.enabled = false;
        }
        void SetupHouse2() {
            house.sprite = houeseSprites[2];
            house.transform.localPosition = new Vector3(31.95f, 9.78f, 0f);
            rightSideBush.enabled = true;
        }

        /// <summary>
        /// Set by the SetupAmbulance methods and read only in the Exterior branch of
        /// OpenGarageDoor.
        /// </summary>
        public CharController currentChar;

        /// <summary>
        /// Slides the camera 13 units right over one second. The lerp factor is 1 - (endTime -
        /// Time.time): 0.25 seconds in it is 0.25 and the camera has moved 3.25 units. The last
        /// frame may stop short, so after the loop it snaps to endPos. The back button is kept
        /// hidden on every frame of the slide.
        /// </summary>
        IEnumerator CameraFollow() {
            MenuCanvas.Instance.isCameraMoving = true;
            Vector3 start = came.position;
            Vector3 endPos = came.position + new Vector3(13, 0, 0);
            float endTime = Time.time + 1f;
            while (endTime > Time.time) {
                came.position = Vector3.Lerp(start, endPos, 1f - (endTime - Time.time));
                backResetButton.SetActive(false);
                yield return null;
            }
            came.position = endPos;
        }

        /// <summary>
        /// Locks the camera, then waits one second before any change to the vehicle.
        /// </summary>
        IEnumerator OpenGarageDoor() {
            MenuCanvas.Instance.isCameraMoving = true;
            yield return new WaitForSeconds(1);

            // Closes the ladder if there is one and it is open, before any branch runs.
            if (carPlace.GetComponentInChildren<Ledder>()) {
                if (!carPlace.GetComponentInChildren<Ledder>().closed) {
                    carPlace.GetComponentInChildren<Ledder>().HandleMouseDown();
                }
            }

            // The slot's scene type picks the branch; each branch ends with yield break, so at
            // most one runs, and an index outside missionsScenes throws here.
            if (screenChanger.missionsScenes[screenChanger.garagePanelNumerator] == Scene.Type.Mission) {
                // A non-empty bucket container has its held item discarded and rescaled to 1
                // before the truck leaves.
                if (!carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().IsEmpty) {
                    var bucketItem = carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().GetComponentInChildren<PickController>();
                    carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().Discard(bucketItem);
                    bucketItem.transform.localScale = Vector3.one;
                }

                // The half-second wait is spent only when the door had to be opened.
                if (garageDoor.closed) {
                    garageDoor.HandleMouseDown();
                    yield return new WaitForSeconds(.5f);
                }

                // After one second of the exit animation the truck is found, its door is closed if
                // open, and the water canon gets NoWater unless it was already called.
                carPlace.GetComponent<Animator>().Play("GoOut");
                yield return new WaitForSeconds(1);
                truck = carPlace.GetComponentInChildren<FireAmbulanceTruck>().transform;
                if (!carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().closed) {
                    carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().HandleMouseDown();
                }
                if (!truck.GetComponentInChildren<WaterCanon>().isCalled) {
                    truck.GetComponentInChildren<WaterCanon>().NoWater();
                }
                // Reparented to carAnimation's first child at local zero, so the truck follows the
                // mission animation instead of the garage slot.
                truck.transform.SetParent(carAnimation.transform.GetChild(0));
                truck.transform.localPosition = Vector3.zero;
                truck.GetComponentInChildren<LimitingTheHose>().leftlimitX = fireLimitsOnMission.x;
                truck.GetComponentInChildren<LimitingTheHose>().rightlimitX = fireLimitsOnMission.y;
                truck.GetComponentInChildren<FollowMouseFiretruckBucket>().GetComponent<BoxCollider2D>().enabled = true;

                // Each of variants 0, 1 and 2 has equal chance; its props are built before the
                // scene switch.
                randomM = Random.Range(0, 3);
                if (randomM == 0) {
                    SetupPetMission0();
                }
                else if (randomM == 1) {
                    SetupPetMission1();
                }
                else if (randomM == 2) {
                    SetupPetMission2();
                }

                ScreenManager.Instance.GoToScene(Scene.Type.Mission);

                // Restore is called on every departure, and IsVisible is read only when Restore
                // returns false. If either is true, the camera drops by menuHeight before
                // CameraFollow captures its start position.
                if (MenuCanvas.Instance.Restore() || MenuCanvas.Instance.IsVisible) {
                    came.position -= new Vector3(0, MenuCanvas.Instance.menuHeight, 0);
                }

                // Camera slide, car animation and hose loop start together; stopCoroutine ends
                // them 1.5 seconds later.
                StartCoroutine(CameraFollow());
                carAnimation.Play("FirstMove");
                StartCoroutine(setupHose());
                Invoke("stopCoroutine", 1.5f);
                yield break;
            }
            if (screenChanger.missionsScenes[screenChanger.garagePanelNumerator] == Scene.Type.Exterior) {
                // Unlike the other branches, the character is chosen before the garage door opens,
                // and the truck's bucket and water canon are left as they are.
                randomM = Random.Range(0, 3);
                if (randomM == 0) {
                    SetupAmbulance0();
                }
                else if (randomM == 1) {
                    SetupAmbulance1();
                }
                else if (randomM == 2) {
                    SetupAmbulance2();
                }
                // Hidden again through currentChar, whichever variant ran.
                currentChar.visibilityObject.SetActive(false);

                if (garageDoor.closed) {
                    garageDoor.HandleMouseDown();
                    yield return new WaitForSeconds(.5f);
                }

                carPlace.GetComponent<Animator>().Play("GoOut");
                yield return new WaitForSeconds(1);
                truck = carPlace.GetComponentInChildren<FireAmbulanceTruck>().transform;
                if (!carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().closed) {
                    carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().HandleMouseDown();
                }
                truck.GetComponentInChildren<LimitingTheHose>().leftlimitX = ambulanceLimitsOnMission.x;
                truck.GetComponentInChildren<LimitingTheHose>().rightlimitX = ambulanceLimitsOnMission.y;
                truck.transform.SetParent(carAnimation.transform.GetChild(0));
                truck.transform.localPosition = Vector3.zero;

                ScreenManager.Instance.GoToScene(Scene.Type.Mission);

                if (MenuCanvas.Instance.Restore() || MenuCanvas.Instance.IsVisible) {
                    came.position -= new Vector3(0, MenuCanvas.Instance.menuHeight, 0);
                }

                // After the scene switch the character is reset to unit scale, no rotation and
                // standing, shown, placed at local (8.4, 4) under missionCollider, and its
                // Rigidbody2D made non-kinematic so physics moves it.
                currentChar.oldCharScale = Vector3.one;
                currentChar.oldCharRotation = Vector3.zero;
                currentChar.SavedStance = CharController.StanceTypes.STANDING;

                currentChar.visibilityObject.SetActive(true);

                currentChar.visibilityObject.transform.SetParent(missionCollider);
                currentChar.visibilityObject.transform.localPosition = new Vector3(8.4f, 4, currentChar.visibilityObject.transform.localPosition.z);
                currentChar.SavedPos = new Vector3(8.4f, 4, currentChar.transform.position.z);
                currentChar.GetComponent<Rigidbody2D>().isKinematic = false;

                StartCoroutine(CameraFollow());
                carAnimation.Play("FirstMove");
                StartCoroutine(setupHose());
                Invoke("stopCoroutine", 1.5f);
                yield break;
            }
            // Same steps as the Mission branch, but spawns fires instead of an animal.
            if (screenChanger.missionsScenes[screenChanger.garagePanelNumerator] == Scene.Type.Garage) {
                if (!carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().IsEmpty) {
                    var bucketItem = carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().GetComponentInChildren<PickController>();
                    carPlace.GetComponentInChildren<FollowMouseFiretruckBucket>().transform.GetChild(0).GetChild(0).GetComponent<Container>().Discard(bucketItem);
                    bucketItem.transform.localScale = Vector3.one;
                }


                if (garageDoor.closed) {
                    garageDoor.HandleMouseDown();
                    yield return new WaitForSeconds(.5f);
                }

                carPlace.GetComponent<Animator>().Play("GoOut");
                yield return new WaitForSeconds(1);
                truck = carPlace.GetComponentInChildren<FireAmbulanceTruck>().transform;
                if (!carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().closed) {
                    carPlace.GetComponentInChildren<TruckDoor>().GetComponent<ToggleAnimation>().HandleMouseDown();
                }
                if (!truck.GetComponentInChildren<WaterCanon>().isCalled) {
                    truck.GetComponentInChildren<WaterCanon>().NoWater();
                }
                truck.transform.SetParent(carAnimation.transform.GetChild(0));
                truck.transform.localPosition = Vector3.zero;
                truck.GetComponentInChildren<LimitingTheHose>().leftlimitX = fireLimitsOnMission.x;
                truck.GetComponentInChildren<LimitingTheHose>().rightlimitX = fireLimitsOnMission.y;
                truck.GetComponentInChildren<FollowMouseFiretruckBucket>().GetComponent<BoxCollider2D>().enabled = true;

                randomM = Random.Range(0, 3);
                if (randomM == 0) {
                    SetupFireExtinguish0();
                }
                else if (randomM == 1) {
                    SetupFireExtinguish1();
                }
                else if (randomM == 2) {
                    SetupFireExtinguish2();
                }

                ScreenManager.Instance.GoToScene(Scene.Type.Mission);

                if (MenuCanvas.Instance.Restore() || MenuCanvas.Instance.IsVisible) {
                    came.position -= new Vector3(0, MenuCanvas.Instance.menuHeight, 0);
                }

                StartCoroutine(CameraFollow());
                carAnimation.Play("FirstMove");
                StartCoroutine(setupHose());
                Invoke("stopCoroutine", 1.5f);
                yield break;
            }
            // This runs only when no branch matched the slot.
            GetComponent<BoxCollider2D>().enabled = true;
            dummyPick.SetActive(false);
        }
    }
}
