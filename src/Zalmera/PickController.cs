/*
 * Every instance joins a shared list, from which At picks the one hit at a point with the highest
 * sorting order and then the greatest hierarchy depth. InputManager then calls Press, Hold and
 * Release on it in that order. Press records the grab offset. The first Hold that moves turns the
 * press into a drag and lifts the object out of its Container. Release puts it into an accepting
 * container under the pointer or hands it back to physics. The events let other scripts react to
 * each step and to collisions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
    // Makes an object tappable and draggable; InputManager drives it from the pointer.
    public class PickController : MonoBehaviour
    {
        public Action OnMouseDown;
        public Action OnMouseUp;
        public Action OnMouseDrag;
        public Action<Container> OnMouseDragCollHit;
        public Action OnMouseDragNoCollHit;
        public Action<Container> OnWasAccepted;
        public Action<Container> OnWasRemoved;
        public Action<Container> OnWasDiscarded;
        /// <summary>
        /// Invoked on any 2D collision this object enters, whatever it hits.
        /// </summary>
        public Action<Collision2D> OnHitGround;

        public bool disableMove;
        public bool onFreezeLayer;

        /// <summary>
        /// Filled in Awake and emptied in OnDestroy; Hit also rejects entries that test false.
        /// </summary>
        static readonly List<PickController> all = new List<PickController>();
        private Collider2D[] colliders;
        /// <summary>
        /// Parallel to colliders and relative to the pivot, so the areas follow movement but not
        /// changes of collider size, which need RecalculateBounds.
        /// </summary>
        private Bounds[] pickAreas;
        private SpriteRenderer[] sprites;
        /// <summary>
        /// The sorting order and layer each sprite had at Start, parallel to sprites, used to
        /// restore them after a drag.
        /// </summary>
        private int[] orders;
        private string[] layers;
        /// <summary>
        /// The offset from the pointer to the pivot at press, so a drag moves the object without
        /// snapping its pivot to the pointer.
        /// </summary>
        private Vector3 grab;
        private Vector2 pressedAt;
        private bool dragging;

        public SpriteRenderer MainSprite
        {
            get
            {
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                return sr ? sr : GetComponentInChildren<SpriteRenderer>();
            }
        }

        public PolygonCollider2D PolyColliderObj => GetComponent<PolygonCollider2D>();
        public Rigidbody2D RigidbodyObj => GetComponent<Rigidbody2D>();

        void Awake()
        {
            all.Add(this);
        }

        void Start()
        {
            // Sprites are captured once; a sprite added later is not resorted or restored.
            sprites = GetComponentsInChildren<SpriteRenderer>();
            orders = Array.ConvertAll(sprites, s => s.sortingOrder);
            layers = Array.ConvertAll(sprites, s => s.sortingLayerName);
            // Until Start has run, colliders is null and Hit returns false, so the object cannot
            // be picked.
            RecalculateBounds();
        }

        void OnDestroy()
        {
            all.Remove(this);
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            OnHitGround?.Invoke(col);
        }

        public void SelfDestroy()
        {
            Destroy(gameObject);
        }

        // The pick areas are the colliders' boxes around the pivot, read again here after a change.
        public void RecalculateBounds()
        {
            colliders = GetComponents<Collider2D>();
            // Each area is the collider's world box moved to the pivot: a 1x1 box centred on an
            // object at (8, 1) gives an area centred at (0, 0).
            pickAreas = Array.ConvertAll(colliders, c => new Bounds((Vector2)(c.bounds.center - transform.position), c.bounds.size));
        }

        // Distances from the pivot to the sprites' left, right, bottom and top edges.
        public Vector4 CalculateSpritesBound()
        {
            // Starting from zero keeps every distance at least 0; a sprite from x -0.5 to 0.5 on
            // an object at x 0 gives left and right both 0.5.
            Vector4 v = new Vector4();
            foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            {
                Bounds b = s.bounds;
                v.x = Mathf.Max(v.x, transform.position.x - b.min.x);
                v.y = Mathf.Max(v.y, b.max.x - transform.position.x);
                v.z = Mathf.Max(v.z, transform.position.y - b.min.y);
                v.w = Mathf.Max(v.w, b.max.y - transform.position.y);
            }
            return v;
        }

        public void SetSortingOrderTo(int order, string sortingLayerName)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // Shifts all sprites together and keeps their spacing: original orders 5 and 7
                // with order 20 become 20 and 22.
                sprites[i].sortingOrder = order + orders[i] - orders[0];
                sprites[i].sortingLayerName = sortingLayerName;
            }
        }

        public void SetSpritesSortingOrders()
        {
            // Set by Container.Receive, so an item resting in a slot keeps its current sorting;
            // Hold clears it when the item is dragged out.
            if (onFreezeLayer)
                return;
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].sortingOrder = orders[i];
                sprites[i].sortingLayerName = layers[i];
            }
        }

        // The topmost pickable object at p: highest sorting order, then the deepest in the hierarchy.
        internal static PickController At(Vector2 p)
        {
            PickController top = null;
            foreach (PickController c in all)
                if (c.Hit(p) && (!top || c.Rank().CompareTo(top.Rank()) > 0))
                    top = c;
            return top;
        }

        bool Hit(Vector2 p)
        {
            // Skips destroyed, not yet started, disabled or inactive objects.
            if (!this || colliders == null || !enabled || !gameObject.activeInHierarchy)
                return false;
            for (int i = 0; i < colliders.Length; i++)
                if (colliders[i] && colliders[i].enabled && pickAreas[i].Contains(p - (Vector2)transform.position))
                    return true;
            return false;
        }

        (int, int) Rank()
        {
            int depth = 0;
            // The object itself counts, so a root object has depth 1 and its child depth 2.
            for (Transform t = transform; t; t = t.parent)
                depth++;
            SpriteRenderer sr = MainSprite;
            return (sr ? sr.sortingOrder : 0, depth);
        }

        internal void Press(Vector2 p)
        {
            pressedAt = p;
            dragging = false;
            grab = transform.position - (Vector3)p;
            OnMouseDown?.Invoke();
        }

        internal void Hold(Vector2 p)
        {
            if (!dragging)
            {
                // A hold at the exact press point does not start a drag, so an unmoved tap stays a
                // tap and Release drops nothing.
                if (p == pressedAt)
                    return;
                dragging = true;
                if (!disableMove)
                {
                    // Kinematic while dragged, so physics does not pull the object away from the
                    // pointer.
                    if (RigidbodyObj)
                        RigidbodyObj.isKinematic = true;
                    Container from = transform.parent ? transform.parent.GetComponent<Container>() : null;
                    if (from)
                    {
                        // Leaving a slot fires OnRemovedObject and OnWasRemoved; clearing the
                        // freeze lets Release restore the sorting.
                        from.Take(this, false);
                        onFreezeLayer = false;
                    }
                }
            }
            if (!disableMove)
                transform.position = new Vector3(p.x + grab.x, p.y + grab.y, transform.position.z);
            OnMouseDrag?.Invoke();
            // Hover also reports a container that does not accept, so OnMouseDragCollHit fires
            // over full slots too.
            Container over = Over(p, false);
            if (over)
                OnMouseDragCollHit?.Invoke(over);
            else
                OnMouseDragNoCollHit?.Invoke();
        }

        internal void Release(Vector2 p)
        {
            if (dragging && !disableMove)
            {
                // Only a container that accepts can take the drop.
                Container to = Over(p, true);
                if (to)
                    to.Receive(this);
                else if (RigidbodyObj)
                    RigidbodyObj.isKinematic = false;
            }
            OnMouseUp?.Invoke();
            // After a drop into a slot, Receive has set onFreezeLayer, so this call returns early
            // and the sorting stays.
            if (dragging)
                SetSpritesSortingOrders();
        }

        // The container under p, not one of this object's own; an accepting one first.
        Container Over(Vector2 p, bool accepting)
        {
            Container any = null;
            // The first accepting container in OverlapPointAll's order wins.
            foreach (Collider2D col in Physics2D.OverlapPointAll(p))
            {
                Container c = col.GetComponent<Container>();
                // Skips this object's own slots, such as a figure's hands, which move with it.
                if (!c || Owns(c.transform))
                    continue;
                if (c.Accepts)
                    return c;
                // When hovering, the first container that does not accept is kept as a fallback.
                if (!any && !accepting)
                    any = c;
            }
            return any;
        }

        bool Owns(Transform t)
        {
            // Walks up from t, so the object itself and every slot below it count as owned.
            for (; t; t = t.parent)
                if (t == transform)
                    return true;
            return false;
        }
    }
}
