/*
 * Tracks which menu layouts are shown and decides whether a dropped object is stored. OnScreen
 * tests a point against a viewSize box centred on view. AddIfOverUI also needs the layout to be
 * active and the pointer to be in the bottom band menuHeight tall. HideLayouts remembers exactly
 * the layouts it turned off, so Restore shows only those again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
    // The side menu along the bottom of the screen (viewSize around the camera view): its layouts store figures.
    public class MenuCanvas : MonoBehaviour
    {
        public static MenuCanvas Instance;
        public Transform view;
        public Vector2 viewSize;
        public float menuHeight;
        public bool isCameraMoving;
        public List<MenuLayout> layouts = new List<MenuLayout>();
        private readonly List<MenuLayout> hidden = new List<MenuLayout>();

        public bool IsVisible => IsAnyLayoutVisible();
        public bool MenuIsActive => IsVisible && !isCameraMoving;

        void Awake()
        {
            Instance = this;
        }

        public bool OnScreen(Vector2 p)
        {
            // With view at the origin and viewSize (20, 10), (0, -4) is on screen and (11, 0) is
            // not.
            return Mathf.Abs(p.x - view.position.x) <= viewSize.x / 2 && Mathf.Abs(p.y - view.position.y) <= viewSize.y / 2;
        }

        public bool IsAnyLayoutVisible()
        {
            return layouts.Exists(l => l.gameObject.activeSelf);
        }

        public void HideLayouts()
        {
            foreach (MenuLayout l in layouts)
                if (l.gameObject.activeSelf)
                {
                    hidden.Add(l);
                    l.gameObject.SetActive(false);
                }
        }

        public bool Restore()
        {
            foreach (MenuLayout l in hidden)
                l.gameObject.SetActive(true);
            // Reports whether anything was hidden, then forgets the list, so a second Restore
            // returns false.
            bool restored = hidden.Count > 0;
            hidden.Clear();
            return restored;
        }

        public void AddItemToLayout(GameObject go, MenuLayout.LayoutType type, bool atStart = false, float offset = 0)
        {
            Layout(type).Add(go, atStart, offset);
        }

        public void RemoveFromLayout(GameObject go, MenuLayout.LayoutType type)
        {
            Layout(type).Remove(go);
        }

        public bool AddIfOverUI(GameObject go, MenuLayout.LayoutType type, float offset = 0)
        {
            Vector2 p = InputManager.Instance.GetMousePosition;
            // With view at y 0, viewSize.y 10 and menuHeight 2, the band's top is -5 + 2 = -3: a
            // pointer at (0, -4) is stored, one at (3, 1) is not.
            if (!Layout(type).gameObject.activeSelf || !OnScreen(p) || p.y > view.position.y - viewSize.y / 2 + menuHeight)
                return false;
            // Stored objects go to the front of the row.
            AddItemToLayout(go, type, true, offset);
            return true;
        }

        MenuLayout Layout(MenuLayout.LayoutType type)
        {
            // Returns the first layout of that type, or null when none matches.
            return layouts.Find(l => l.type == type);
        }
    }
}
