/*
 * Runs a draggable character in a 2D Unity scene. It keeps a stance (standing, sitting or
 * sleeping), swaps the main sprite for each stance, moves the hand and feet slot containers, and
 * reacts to drag and drop events from the sibling PickController. Start records each slot's rest
 * position and subscribes to drag and container events, most of them only for non-dummy
 * characters. For non-dummies it also spawns a visibility object whose callback, VisChanged, moves
 * the character between the scene and the menu characters layout, saving and restoring position,
 * scale, rotation and stance. All stance changes go through ChangeStance, which resets the hands,
 * outfit and legs, applies offsets, recalculates bounds and raises OnChangeState.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


namespace Zalmera
{
    public class CharController : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance shares it. Whichever character gets OnMouseDownHandler sets it
        /// to true, and whichever gets OnMouseUpHandler sets it to false.
        /// </summary>
        public static bool HoldingCharacter = false;

        /// <summary>
        /// Raised as the last step of ChangeStance with the new stance, and only when the stance
        /// really changed.
        /// </summary>
        public Action<StanceTypes> OnChangeState;

        public enum StanceTypes
        {
            STANDING = 0,
            SITTING,
            SLEEPING
        }

        public enum CharacterType
        {
            DAD,
            MOM,
            TEENBOY,
            TEENGIRL,
            BOY,
            GIRL,
            BABYBOY,
            BABAYGIRL,
            /// <summary>
            /// NONE and MAN are aliases with the same underlying value as DAD, so no comparison can
            /// tell them apart from DAD.
            /// </summary>
            NONE = DAD, MAN = DAD,
        }
        
        /// <summary>
        /// Passed as the offset each time this character is added to the menu characters layout.
        /// </summary>
        public float MenuOffset;    
		/// <summary>
		/// Dummy characters skip GameManager registration, every PickController subscription,
		/// rest-position capture and handlers for the hands, mouth and hair, the first
		/// RefreshStance and the visibility object.
		/// </summary>
		public bool isDummy = false;

        public CharacterType CharType = CharacterType.DAD;

        /// <summary>
        /// ChangeStance returns early when its target equals this value. Writing the field directly
        /// therefore makes a later ChangeStance to that stance do nothing, so the sprite and slots
        /// are not updated.
        /// </summary>
        [Header ("Stance Options")]
		public StanceTypes CurrentStance = StanceTypes.STANDING;

		/// <summary>
		/// The three sprites are assigned to pc.MainSprite in ChangeStance, one for each stance.
		/// </summary>
		public Sprite Standing;
		public Sprite Sitting;
		public Sprite Sleeping;

        /// <summary>
        /// Created in Start from visibilityPrefab. It stays null for dummies or when no prefab is
        /// set, yet VisChanged and ResetVis use it without a null check.
        /// </summary>
        public GameObject visibilityObject { get; set; }

        /// <summary>
        /// Pairs a slot container with local offsets for each stance. defaultPos is captured in
        /// Start and restored on standing. sitOffset is applied only to the hands and feet of
        /// non-baby types, and sleepOffset only to the feet. Only x and y of an offset are used; z
        /// keeps the container's current local z.
        /// </summary>
        [System.Serializable]
        public class CharContainer
        {
            public Container container;
            public Vector3 sitOffset;
            public Vector3 sleepOffset;
            internal Vector3 defaultPos;
        }

        [Header("")]
        public CharContainer LeftHand;
        public CharContainer RightHand;
        public CharContainer Glasess;
        public CharContainer Hat;
        public CharContainer Hair;
        public CharContainer Mouth;
        public CharContainer Neck;
        public CharContainer Outfit;
        public CharContainer Accesories;
        public CharContainer Feet;

        /// <summary>
        /// Local scale and Euler rotation saved when the character is sent to the menu and
        /// reapplied when it comes back into the scene.
        /// </summary>
        public Vector3 oldCharScale = Vector3.one;
	    public Vector3 oldCharRotation = Vector3.zero;

        /// <summary>
        /// Receives CharDrag on grab and CharMouseUp on release.
        /// </summary>
        public PingPongPlay ppPlay;

        private Rigidbody2D rigid;
        private BoxCollider2D box;


        /// <summary>
        /// RestoreStack re-enables every collider in this list and then empties it, so each entry
        /// is re-enabled once and the list starts empty for the next use.
        /// </summary>
        public List<BoxCollider2D> disableStack = new List<BoxCollider2D>();
        public void RestoreStack()
        {
            foreach (var item in disableStack)
            {
                item.enabled = true;
            }
            disableStack.Clear();
        }

        /// <summary>
        /// On a sleeping restore, if this button's isOn is false, eye blinking is disabled and the
        /// closed-eyes sprite is shown.
        /// </summary>
        public AlarmButton alarmButton;

        /// <summary>
        /// GoToMenu parents the character here at local origin.
        /// </summary>
        public Transform menuPosition;
        public GameObject visibilityPrefab;

        private PickController pc;
        /// <summary>
        /// Starts as the world position in Start. VisChanged later stores and restores it as a
        /// local position under the character's parent.
        /// </summary>
        Vector3 savedPos;
        StanceTypes savedStance;
        
        /// <summary>
        /// Exposes savedPos and savedStance so other code can read or change the place and stance
        /// that VisChanged(true) restores.
        /// </summary>
        public Vector3 SavedPos
        {
            get { return savedPos; }
            set { savedPos = value; }
        }

        public StanceTypes SavedStance
        {
            get { return savedStance;}
            set {savedStance = value;}
        }

        /// <summary>
        /// World position recorded in Start, only when the visibility object is created.
        /// </summary>
        public Vector3 initialPosition;
       
        private MenuLockItem lockItem;
        private Clothing clothing; 

        /// <summary>
        /// Ground-layer mask built at the end of Start. OnMouseUpHandler rebuilds it before its
        /// raycast, while OnDragg uses a local mask of its own.
        /// </summary>
        LayerMask mask;
        /// <summary>
        /// Starts at 0, so the first drag frame whose main sprite order is nonzero re-sorts the
        /// hand particles.
        /// </summary>
        int lastSortingOrder;
        bool wasEnabled;

        /// <summary>
        /// Order matters here. Rest positions must be captured before RefreshStance, because a
        /// change to STANDING moves the hands and feet back to defaultPos. The Clothing lookup goes
        /// through Outfit.container.gameObject without a null check, so a character with no outfit
        /// container fails at that line.
        /// </summary>
        void Start()
        {
            if (!isDummy)
            {
                // Dummies stay out of GameManager's shared allCharacters list.
                GameManager.Instance.allCharacters.Add(this);
            }
            savedPos = transform.position;
            Help.FillComponent<Rigidbody2D>(gameObject, ref rigid);
            Help.FillComponent<BoxCollider2D>(gameObject, ref box);
            Help.FillComponent<MenuLockItem>(gameObject, ref lockItem);
            Help.FillComponent<Clothing>(Outfit.container.gameObject, ref clothing);
 
            
            // For non-dummies, pc's events are subscribed at once. ChangeStance reads
            // pc.MainSprite for every character, so a PickController must be present even on
            // dummies whose stance changes.
            pc = GetComponent<PickController>();

            if (!isDummy)
            {
                // OverContainer is added here and HandleOnMouseDragCollHit further down, both to
                // OnMouseDragCollHit. A multicast delegate calls them in that order, so each hover
                // runs the baby tilt first and then the stance logic.
                pc.OnMouseDragCollHit += OverContainer;
                pc.OnMouseDrag += OnDragg;
            }

            
            // Rest positions of the hands, mouth and hair are captured only for non-dummies; the
            // other slots are captured for every character.
            if (LeftHand.container != null && !isDummy)
            {
                LeftHand.defaultPos = LeftHand.container.transform.localPosition;
            }
            if (RightHand.container != null && !isDummy)
            {
                RightHand.defaultPos = RightHand.container.transform.localPosition;
            }
            if (Glasess.container != null)
            {
                Glasess.defaultPos = Glasess.container.transform.localPosition;
            }
            if (Hat.container != null)
            {
                Hat.defaultPos = Hat.container.transform.localPosition;
            }
            if (Mouth.container != null && !isDummy)
            {
                Mouth.defaultPos = Mouth.container.transform.localPosition;
            }
            if (Neck.container != null)
            {
                Neck.defaultPos = Neck.container.transform.localPosition;
            }
            if (Outfit.container != null)
            {
                Outfit.defaultPos = Outfit.container.transform.localPosition;
            }
            // Uses Unity's implicit bool conversion on the container, which matches the != null
            // checks used for the other slots.
            if (Accesories.container)
            {
                Accesories.defaultPos = Accesories.container.transform.localPosition;
            }
            if (Hair.container != null && !isDummy)
            {
                Hair.defaultPos = Hair.container.transform.localPosition;
            }
            if (Feet.container != null)
            {
                Feet.defaultPos = Feet.container.transform.localPosition;
            }

            if (!isDummy)
            {
                pc.OnMouseDragCollHit += HandleOnMouseDragCollHit;
            }

            if (!isDummy)
            {
                pc.OnMouseDragNoCollHit += HandleOnMouseDragNoCollHit;
            }

            if (!isDummy)
            {
                pc.OnMouseDown += OnMouseDownHandler;
            }

            if (!isDummy)
            {
                pc.OnMouseUp += OnMouseUpHandler;
            }

            if (!isDummy)
            {
                if (LeftHand.container != null)
                {
                    LeftHand.container.OnReceivedObject += HandleLeftHandRecived;
                    LeftHand.container.OnRemovedObject += HandleLeftHandRemoved;
                }
                if (RightHand.container != null)
                {
                    RightHand.container.OnReceivedObject += HandleRightHandRecived;
                    RightHand.container.OnRemovedObject += HandleRightHandRemoved;  
                }
            }
            // Handlers for glasses, hat, neck, outfit and accessories are wired even for dummies.
            // Hand and mouth handlers are wired only for non-dummies.
            if (Glasess.container != null)
            {
                Glasess.container.OnReceivedObject += HandleGlasessRecived;
                Glasess.container.OnRemovedObject += HandleGlasessRemoved;
            }
            if (Hat.container != null)
            {
                Hat.container.OnReceivedObject += HandleHatRecived;
                Hat.container.OnRemovedObject += HandleHatRemoved;
            }
            if (!isDummy && Mouth.container != null)
            {
                Mouth.container.OnReceivedObject += HandleMouthRecived;
                Mouth.container.OnRemovedObject += HandleMouthRemoved;
            }
            if (Neck.container != null)
            {
                Neck.container.OnReceivedObject += HandleNeckRecived;
                Neck.container.OnRemovedObject += HandleNeckRemoved;
            }
            if (Outfit.container != null)
            {
                Outfit.container.OnReceivedObject += HandleOutfitRecived;
                Outfit.container.OnRemovedObject += HandleOutfitRemoved;
            }
            if (Accesories.container != null)
            {
                Accesories.container.OnReceivedObject += HandleAccesoriesRecived;
                Accesories.container.OnRemovedObject += HandleAccesoriesRemoved;
            }
            if (!isDummy)
            {
                // Sets the first stance from the parent container. CurrentStance starts as
                // STANDING, so for a character that should stand, the early return in ChangeStance
                // leaves the sprite and hands as they are.
                RefreshStance();
            }

            if (!isDummy && visibilityPrefab != null)
            {
                // Spawned at the character's position and then parented to it, so it moves with
                // the character until VisChanged detaches it.
                visibilityObject = Instantiate(visibilityPrefab, transform.position, Quaternion.identity);

                visibilityObject.transform.parent = transform;

                // The prefab must carry a Visibiliti component, whose OnVisibility event drives
                // VisChanged.
                visibilityObject.GetComponent<Visibiliti>().OnVisibility += VisChanged;
                visibilityObject.SetActive(true);

                initialPosition = transform.position;
                // begin calls VisChanged(false) at the end of the first frame. This sends each
                // non-dummy with a visibility object into the menu characters layout, unless it is
                // inactive or inside a flying helicopter.
                StartCoroutine(begin());
            }

            mask = 1 << LayerMask.NameToLayer("GroundColliders");
        }

        /// <summary>
        /// Waits for the end of the frame before hiding the character, so Start's setup and the
        /// rest of that frame's work are done first.
        /// </summary>
        IEnumerator begin()
        {
            yield return new WaitForEndOfFrame();

            VisChanged(false);
        }

        /// <summary>
        /// Reactivates the character, puts the visibility object back under it at local origin and
        /// removes the character from the menu layout. VisChanged(true) calls it after the
        /// transform has been restored.
        /// </summary>
        public void ResetVis()
        {
            gameObject.SetActive(true);
            visibilityObject.transform.parent = transform;
            visibilityObject.transform.localPosition = Vector3.zero;
            MenuCanvas.Instance.RemoveFromLayout(gameObject, MenuLayout.LayoutType.CharactersLayout);
        }

        /// <summary>
        /// visible == true brings an inactive character back from the menu to where it was hidden.
        /// visible == false saves its place and moves it into the menu layout. Each direction
        /// undoes the other's slot locks.
        /// </summary>
        public void VisChanged(bool visible)
        {
            // Hiding a character that is already inactive has nothing to do.
            if (!gameObject.activeInHierarchy && !visible)
            {
                return;
            }

            // A locked menu item stays in the menu. lockItem is read without a null check on this
            // path.
            if (visible && lockItem.IsLocked)
            {
                return;
            }
            
            if (visible)
            {
                // A visible event for a character that is already active does nothing.
                if (!gameObject.activeInHierarchy)
                {
                    // While the character was hidden, the visibility object stayed under its old
                    // parent, so that object's parent tells the character where to return.
                    if (visibilityObject.transform.parent == null)
                    {
                        transform.parent = null;
                    }
                    else
                    {
                        transform.parent = visibilityObject.transform.parent;
                    }
                    visibilityObject.transform.parent = transform;
                    // savedPos was stored as a local position, so it must be applied after the
                    // parent is set.
                    transform.localPosition = savedPos;
                    // The stance is restored before scale and rotation because ChangeStance sets
                    // rotation for sitting (0) and sleeping (90). The saved rotation on the next
                    // lines then overwrites it.
                    ChangeStance(savedStance);
                    transform.localScale = oldCharScale;
                    transform.localEulerAngles = oldCharRotation;

                    ResetVis();

                    // A sleeping character is restored with its outfit hidden unless it wears a
                    // bandage or protective suit, its legs hidden and most slots closed. The next
                    // ChangeStance reopens all of these.
                    if (savedStance == StanceTypes.SLEEPING)
                    {
                        if (Outfit.container.GetComponentInChildren<Bandage>() == null 
                            && Outfit.container.GetComponentInChildren<ProtectiveSuit>() == null)
                        {
                            Outfit.container.gameObject.SetActive(false);
                        }
                       
                        Feet.container.transform.parent.gameObject.SetActive(false);

                        // Without a bandage, both hands, the glasses and the hat stop accepting
                        // items. The neck stays open only with a suit or a suit helmet.
                        if (Outfit.container.GetComponentInChildren<Bandage>() == null)
                        {
                            LeftHand.container.DoNotAcceptAnything = true;
                            RightHand.container.DoNotAcceptAnything = true;
                            Glasess.container.DoNotAcceptAnything = true;
                            Hat.container.DoNotAcceptAnything = true;
                        }  
                        if (Outfit.container.GetComponentInChildren<ProtectiveSuit>() == null
                            && GetComponentInChildren<ProtectiveSuitHelmet>() == null)
                        {
                            Neck.container.DoNotAcceptAnything = true;
                        }


                        // The oxygen socket is closed while sleeping. GetComponentInChildren must
                        // find one, or this line fails.
                        GetComponentInChildren<OxygenCilinderSocket>().GetComponent<Container>().DoNotAcceptAnything = true;

                        if (!alarmButton.isOn)
                        {
                            GetComponentInChildren<EyeBlinking>().Disable();
                            GetComponentInChildren<EyeBlinking>().GetComponent<SpriteRenderer>().sprite =
                                GetComponentInChildren<EyeBlinking>().ClosedEyes;
                        }
                    }

                 

                }
            }
            else
            {
                // Hiding is skipped while the character is inside a helicopter whose flyButton
                // reports it is in the air.
                if (GetComponentInParent<Helicopater>() && GetComponentInParent<Helicopater>().flyButton.isInAir)
                {
                    return;
                }

                if (GetComponentInChildren<BubbleEmiting>())
                {
                    // Sets the bubble emitter's y scale to 1.1 and keeps its x and z.
                    GetComponentInChildren<BubbleEmiting>().transform.localScale = new Vector3(GetComponentInChildren<BubbleEmiting>().transform.localScale.x, 1.1f, GetComponentInChildren<BubbleEmiting>().transform.localScale.z);
                }

                // Reopens what a sleeping restore hid or closed, because the character may be
                // hidden straight from a sleeping state.
                Outfit.container.gameObject.SetActive(true);
                Feet.container.transform.parent.gameObject.SetActive(true);

                // Hat and glasses accept items again only when the mask slot is empty and there is
                // no bandage.
                if (GetComponentInChildren<MaskOnChar>().GetComponent<Container>().IsEmpty 
                    && Outfit.container.GetComponentInChildren<Bandage>() == null)
                {
                    Hat.container.DoNotAcceptAnything = false;         
                    Glasess.container.DoNotAcceptAnything = false;
                    
                }

                if (GetComponentInChildren<ProtectiveSuit>() == null 
                    && GetComponentInChildren<ProtectiveSuitHelmet>() == null)
                {
                    Neck.container.DoNotAcceptAnything = false;
                }

                // The mask opens only when glasses and hat are both empty. HandleGlasessRecived
                // and HandleGlasessRemoved keep the same rule between mask and glasses.
                if (Glasess.container.IsEmpty && Hat.container.IsEmpty)
                {
                    GetComponentInChildren<MaskOnChar>().GetComponent<Container>().DoNotAcceptAnything = false;
                } 

                GetComponentInChildren<OxygenCilinderSocket>().GetComponent<Container>().DoNotAcceptAnything = false;

                // The visibility object stays in the scene under the old parent and marks where
                // VisChanged(true) returns the character.
                visibilityObject.transform.parent = transform.parent;
                savedPos = transform.localPosition;
                oldCharScale = transform.localScale;

                oldCharRotation = transform.localEulerAngles;

                savedStance = CurrentStance;

                // Sleeping closed both hands, so they are reopened before the stance is reset.
                if (savedStance == StanceTypes.SLEEPING)
                {
                    LeftHand.container.DoNotAcceptAnything = false;
                    RightHand.container.DoNotAcceptAnything = false;
                }

                // ChangeStance returns early when the stance is already the target. Going through
                // SITTING first makes sure the STANDING change really runs: it resets the sprite,
                // hand and feet positions and raises OnChangeState even for a character that was
                // already standing. For example, a standing character runs both calls in full.
                ChangeStance(StanceTypes.SITTING);
                ChangeStance(StanceTypes.STANDING);

                // Detached and reset to unit scale and no rotation before it is placed in the
                // layout.
                transform.SetParent(null);
                transform.localScale = Vector3.one;
                transform.localEulerAngles = Vector3.zero;

                MenuCanvas.Instance.AddItemToLayout(gameObject, MenuLayout.LayoutType.CharactersLayout, 
                    offset: MenuOffset);
            }
        }

        /// <summary>
        /// Runs on every drag frame. Feet reopen unless a leg cast is attached.
        /// </summary>
        void OnDragg()
        {
            if (GetComponentInChildren<LegCast>() == null)
            {
                Feet.container.DoNotAcceptAnything = false;
            }

            // When the position's y minus the bound's z component is below zero and the downward
            // raycast from the collider's bottom finds no ground collider within 100 units, the
            // character is sorted to order 1011 on the S_UI layer.
            Vector4 boundBox = pc.CalculateSpritesBound();
            if (transform.position.y - boundBox.z < 0)
            {   
                Vector2 rayPos = transform.position;

                // Bottom point of the polygon collider: bounds center minus the vertical extent.
                Vector2 bottom = pc.PolyColliderObj.bounds.center - new Vector3(0, pc.PolyColliderObj.bounds.extents.y);

                rayPos.y = bottom.y;

                LayerMask mask = 1 << LayerMask.NameToLayer("GroundColliders");

                RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.down, 100, mask);
                if (hit.collider == null)
                {   
                    pc.SetSortingOrderTo(1011, "S_UI");
                }
            }

            // Hand-held particle effects are re-sorted only when the sorting order changes, not
            // every drag frame.
            if (lastSortingOrder != pc.MainSprite.sortingOrder)
            {
                lastSortingOrder = pc.MainSprite.sortingOrder;
                ParticleSystemRenderer[] particleSystems = LeftHand.container.GetComponentsInChildren<ParticleSystemRenderer>();

                foreach (var item in particleSystems)
                {
                    item.sortingOrder = pc.MainSprite.sortingOrder;
                }
                particleSystems = RightHand.container.GetComponentsInChildren<ParticleSystemRenderer>();
                foreach (var item in particleSystems)
                {
                    item.sortingOrder = pc.MainSprite.sortingOrder;
                }
            }
        }

        /// <summary>
        /// Tilts a baby dragged over a container. Containers that belong to a non-MOM character are
        /// ignored. Only baby types react: a CharHandR tag gives +30 degrees and a None tag gives
        /// -30 degrees. Other tags leave rotation unchanged.
        /// </summary>
        void OverContainer(Container container)
        {

            CharController s = container.GetComponentInParent<CharController>();
            if (s != null && s.CharType != CharController.CharacterType.MOM)
            {
                return;
            }

            if (container.tagName == TagName.CharHandR || container.tagName == TagName.None)
            {
                if (CharType == CharacterType.BABYBOY || CharType == CharacterType.BABAYGIRL)
                {
                    if (container.tagName == TagName.CharHandR)
                    {   
                        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 30));
                    }
                    else
                    {
                        transform.rotation = Quaternion.Euler(new Vector3(0, 0, -30));
                    }
                }
                else
                {
                    
                }
            } 
        }

        /// <summary>
        /// Moves the character to menuPosition at local origin with no rotation. The box collider
        /// is forced on and the rigidbody made kinematic; box's previous enabled state goes into
        /// wasEnabled.
        /// </summary>
        public void GoToMenu()
        {
            wasEnabled = box.enabled;
            box.enabled = true;
            transform.rotation = Quaternion.identity;
            transform.parent = menuPosition;
            transform.localPosition = Vector3.zero;
            rigid.isKinematic = true;
        }

        #region Event Handling
        /// <summary>
        /// Scales the body by 1.015 and its first child by 1.006 as grab feedback. The character
        /// must have at least one child transform. OnMouseUpHandler sets both back to 1.
        /// </summary>
        public void OnMouseDownHandler()
        {
            HoldingCharacter = true;

            EventsManager.Instance.TriggerCharacterDragState(true);
            transform.localScale = new Vector3(1.015f, 1.015f, 1);
            transform.GetChild(0).localScale = new Vector3(1.006f, 1.006f, 1);
            ppPlay.CharDrag();

            SoundManager.Instance.Play(SoundManager.SoundType.Effect, "grab character");
        }

        /// <summary>
        /// When a menu layout is visible and the drop lands over it, the character joins the
        /// characters layout as kinematic, and the early return skips the scale reset and sounds
        /// below.
        /// </summary>
        public void OnMouseUpHandler()
        {
            HoldingCharacter = false;

            ppPlay.CharMouseUp();

            EventsManager.Instance.TriggerCharacterDragState(false);
            if (MenuCanvas.Instance.IsAnyLayoutVisible())
            {
                if (MenuCanvas.Instance.AddIfOverUI(gameObject, MenuLayout.LayoutType.CharactersLayout, offset: MenuOffset))
                {
                    pc.RigidbodyObj.isKinematic = true;
                    return;
                }
                else
                {
                    // The drop did not land over the UI. The same below-zero and no-ground check
                    // as in OnDragg then puts a non-kinematic character into the layout.
                    Vector4 boundBox = pc.CalculateSpritesBound();
                    if (transform.position.y - boundBox.z < 0 && !pc.RigidbodyObj.isKinematic)
                    {
                        Vector2 rayPos = transform.position;

                        Vector2 bottom = pc.PolyColliderObj.bounds.center - new Vector3(0, pc.PolyColliderObj.bounds.extents.y);

                        rayPos.y = bottom.y;

                        mask = 1 << LayerMask.NameToLayer("GroundColliders");

                        RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.down, 100, mask);
                        if (hit.collider == null)
                        {
                            MenuCanvas.Instance.AddItemToLayout(gameObject, MenuLayout.LayoutType.CharactersLayout, true, offset: MenuOffset);
                        }
                    }
                }
            }
 

            transform.GetChild(0).localScale = new Vector3(1, 1, 1);
            transform.localScale = new Vector3(1, 1, 1);

            // A kinematic character plays the drop sound only when its parent holds no Container.
            // A non-kinematic one plays it unless it is parented to menuPosition.
            if (rigid.isKinematic)
            {
                Container cont = null;
                if (transform.parent != null)
                {
                    cont = transform.parent.GetComponent<Container>();
                }

                if (cont == null)
                {
                    SoundManager.Instance.Play(SoundManager.SoundType.Effect, "General Drop Sound");
                }
            }  
            else if (transform.parent != menuPosition)
            {
                SoundManager.Instance.Play(SoundManager.SoundType.Effect, "General Drop Sound");
            }
        }
        #endregion
        #region PC Event Handling

        //Drag Container Recives
        private void HandleLeftHandRecived(PickController Obj)
        {
            // Only MOM may hold another character. Any other type discards it, unfreezes its
            // sorting and straightens it. MOM tilts it by -30 degrees and moves it with Translate,
            // which works in its local space by default.
            if (Obj.GetComponent<CharController>() != null)
            {
                if (CharType != CharacterType.MOM)
                {
                    LeftHand.container.Discard(Obj);

                    Obj.onFreezeLayer = false;
                    Obj.SetSpritesSortingOrders();

                    Obj.transform.rotation = Quaternion.identity;
                }
                else
                {
                    Obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -30));
                    Obj.transform.Translate(-0.2f, 0.5f, 0);
                }
            }
        }
        /// <summary>
        /// Straightens whatever leaves the hand.
        /// </summary>
        private void HandleLeftHandRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        /// <summary>
        /// Waits until the end of the frame, then detaches p and unfreezes and reapplies its
        /// sorting orders.
        /// </summary>
        IEnumerator waitRem(PickController p)
        {
            yield return new WaitForEndOfFrame();
          
            p.transform.parent = null;

            p.onFreezeLayer = false;
            p.SetSpritesSortingOrders();
        }

        /// <summary>
        /// Waits until the end of the frame, then has c receive p.
        /// </summary>
        IEnumerator waitRcv(Container c, PickController p)
        {
            yield return new WaitForEndOfFrame();

            c.Receive(p);
        }

        private void HandleRightHandRecived(PickController Obj)
        {
            // Mirror of the left-hand handler: the tilt is +30 degrees and the shift is +0.2 on x.
            if (Obj.GetComponent<CharController>() != null)
            {
                if (CharType != CharacterType.MOM)
                {
                    RightHand.container.Discard(Obj);
                    Obj.onFreezeLayer = false;
                    Obj.SetSpritesSortingOrders();
                    Obj.transform.rotation = Quaternion.identity;
                }
                else
                {
                    Obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 30));
                    Obj.transform.Translate(0.2f, 0.5f, 0);
                }
            }
        }
        private void HandleRightHandRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        /// <summary>
        /// Wearing glasses closes the mask slot, so glasses and mask exclude each other.
        /// </summary>
        private void HandleGlasessRecived(PickController Obj)
        {   
            Obj.transform.localRotation = Quaternion.identity;
            GetComponentInChildren<MaskOnChar>().GetComponent<Container>().DoNotAcceptAnything = true;
        }
        /// <summary>
        /// Taking off the glasses reopens the mask slot unless a bandage is in the outfit.
        /// </summary>
        private void HandleGlasessRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.identity;
            
            if (Outfit.container.GetComponentInChildren<Bandage>() == null)
            {
                GetComponentInChildren<MaskOnChar>().GetComponent<Container>().DoNotAcceptAnything = false;
            }
            
        }

        private void HandleHatRecived(PickController Obj)
        {
            // Plays the hat sound at volume 1 and aligns the hat with its slot.
            SoundManager.Instance.Play(SoundManager.SoundType.Effect, "Put on Hat", 1f);
            Obj.transform.localRotation = Quaternion.identity;
        }
        private void HandleHatRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.identity;
        }

        private void HandleMouthRecived(PickController Obj)
        {

        }
        private void HandleMouthRemoved(PickController Obj)
        {
            
        }

        /// <summary>
        /// Items received by the neck, outfit and accessory slots are aligned to their slot by
        /// resetting local rotation. On removal, world rotation is reset instead.
        /// </summary>
        private void HandleNeckRecived(PickController Obj)
        {
            Obj.transform.localRotation = Quaternion.identity;
        }
        private void HandleNeckRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.identity;
        }

        private void HandleOutfitRecived(PickController Obj)
        {
            Obj.transform.localRotation = Quaternion.identity;
        }   
        private void HandleOutfitRemoved(PickController Obj)
        {
            
        }

        private void HandleAccesoriesRecived(PickController Obj)
        {
            Obj.transform.localRotation = Quaternion.identity;
        }
        private void HandleAccesoriesRemoved(PickController Obj)
        {
            Obj.transform.rotation = Quaternion.identity;
        }

        private void HandleCurrentClothesRecived(PickController Obj)
        {
        }
        private void HandleCurrentClothesRemoved(PickController Obj)
        {
        }
        #endregion

        #region Private Methodes
        /// <summary>
        /// Sets the stance from the parent. A parent with no Container, or no parent at all, gives
        /// STANDING. A parent Container tagged as neither a sitting nor a sleeping area leaves the
        /// stance unchanged. A childCount of 1 means this character is the seat's only child.
        /// </summary>
        void RefreshStance()
        {
            Container parentContainer = null;
            if (transform.parent != null)
            {
                parentContainer = transform.parent.GetComponent<Container>();
            }

            if (parentContainer != null)
            {
                // A seat counts only when it is single-occupancy and otherwise empty. A sleeping area always
                // gives sleeping, even if it is occupied.
                if (parentContainer.tagName == TagName.SittingArea && !parentContainer.AcceptMultipleObj && parentContainer.transform.childCount == 1)
                {
                    ChangeStance(StanceTypes.SITTING);
                }
                else if (parentContainer.tagName == TagName.SleepingArea)
                {
                    ChangeStance(StanceTypes.SLEEPING);
                }
            }
            else
            {
                ChangeStance(StanceTypes.STANDING);
            }
        }

        /// <summary>
        /// Called while dragging over a container. An empty sitting area gives sitting, an empty
        /// sleeping area gives sleeping, and anything else gives standing. Each branch copies the
        /// hovered sprite's sorting order and layer when it has a SpriteRenderer.
        /// </summary>
        void HandleOnMouseDragCollHit(Container HoveringOver)
        {
            if (HoveringOver.tagName == TagName.SittingArea && HoveringOver.transform.childCount == 0)
            {
                ChangeStance(StanceTypes.SITTING);

                if (HoveringOver.GetComponent<SpriteRenderer>() != null)
                {
                    GetComponent<PickController>().SetSortingOrderTo(HoveringOver.GetComponent<SpriteRenderer>().sortingOrder, HoveringOver.GetComponent<SpriteRenderer>().sortingLayerName);
                }
            }
            else if (HoveringOver.tagName == TagName.SleepingArea && HoveringOver.transform.childCount == 0)
            {
               ChangeStance(StanceTypes.SLEEPING);
               if (HoveringOver.GetComponent<SpriteRenderer>() != null)
                {
                    GetComponent<PickController>().SetSortingOrderTo(HoveringOver.GetComponent<SpriteRenderer>().sortingOrder, HoveringOver.GetComponent<SpriteRenderer>().sortingLayerName);
                }
            }
            else
            {
                // The STANDING case in ChangeStance does not reset rotation, so the 90 degrees
                // from sleeping is cleared here.
                if (CurrentStance == StanceTypes.SLEEPING)
                {
                    transform.rotation = Quaternion.identity;
                }
                ChangeStance(StanceTypes.STANDING);
                
                if (HoveringOver.GetComponent<SpriteRenderer>() != null)
                {
                    GetComponent<PickController>().SetSortingOrderTo(HoveringOver.GetComponent<SpriteRenderer>().sortingOrder, HoveringOver.GetComponent<SpriteRenderer>().sortingLayerName);
                }
            }
        }

        /// <summary>
        /// Dragging over nothing straightens any tilt, such as a baby's ±30 degrees, and makes the
        /// character stand.
        /// </summary>
        void HandleOnMouseDragNoCollHit()
        {
            if (transform.rotation.eulerAngles.z != 0)
            {
                transform.rotation = Quaternion.identity;
            }

            ChangeStance(StanceTypes.STANDING);
            
        }
        #endregion

        #region Re Asseting Funcs
        /// <summary>
        /// Single point of stance change. Returns early on no change, reopens slots, applies the
        /// case for the new stance, then updates the sprite, clothing and bounds and raises
        /// OnChangeState.
        /// </summary>
        public void ChangeStance(StanceTypes ChangeTo)
        {
            if (CurrentStance == ChangeTo)
            {
                return;
            }

            CurrentStance = ChangeTo;

            Sprite s = null;

            // Both hands are turned on again first, so leaving sleep brings them back. Sleeping
            // then turns them off again. The outfit, legs and hand slots that a sleeping restore
            // hides or closes come back the same way.
            LeftHand.container.gameObject.SetActive(true);
            RightHand.container.gameObject.SetActive(true);
            Outfit.container.gameObject.SetActive(true);
            Feet.container.transform.parent.gameObject.SetActive(true);
            LeftHand.container.DoNotAcceptAnything = RightHand.container.DoNotAcceptAnything = false;
            
            switch (ChangeTo)
            {
                case StanceTypes.STANDING:
                    LeftHand.container.transform.localPosition = LeftHand.defaultPos;
                    RightHand.container.transform.localPosition = RightHand.defaultPos;
                    Feet.container.transform.localPosition = Feet.defaultPos;

                    s = Standing;
                    break;
				case StanceTypes.SITTING:
                    // Babies keep their hand and feet positions when sitting; only the sprite and
                    // rotation change.
                    if (CharType != CharacterType.BABYBOY && CharType != CharacterType.BABAYGIRL)
                    {
                        LeftHand.container.transform.localPosition =
                            new Vector3(LeftHand.sitOffset.x, LeftHand.sitOffset.y, LeftHand.container.transform.localPosition.z);
                        
                        RightHand.container.transform.localPosition =
                            new Vector3(RightHand.sitOffset.x, RightHand.sitOffset.y, RightHand.container.transform.localPosition.z);

                        Feet.container.transform.localPosition =
                            new Vector3(Feet.sitOffset.x, Feet.sitOffset.y, Feet.container.transform.localPosition.z);
                    }
                    s = Sitting;
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    break;
				case StanceTypes.SLEEPING:

                    // Falling asleep hides the emotion UI. The feet move to sleepOffset and both
                    // hands are deactivated.
                    EmotionManager.Instance.HideEmotionUI();

                    Feet.container.transform.localPosition =
                        new Vector3(Feet.sleepOffset.x, Feet.sleepOffset.y, Feet.container.transform.localPosition.z);

                    LeftHand.container.gameObject.SetActive(false);
                    RightHand.container.gameObject.SetActive(false);

                    s = Sleeping;
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    break;
            }
            pc.MainSprite.sprite = s;

            // Clothing is told after the main sprite changes. Bounds are recalculated last, so
            // they reflect the new sprite, slot positions and rotation.
            clothing.StanceChanged();

            pc.RecalculateBounds();
            
            if (OnChangeState != null)
            {
                OnChangeState(ChangeTo);
            }
        }
        
        #endregion
    }
}
