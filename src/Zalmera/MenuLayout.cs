/*
 * Add moves an item to the front or the back of the row, stores its vertical offset, deactivates
 * it and parents it here. Every Add or Remove then lays the whole row out again. Adding an item
 * that is already stored moves it rather than listing it twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
    // One panel of the side menu: keeps its stored items inactive, in a row, each raised by its own offset.
    public class MenuLayout : MonoBehaviour
    {
        public enum LayoutType
        {
            CharactersLayout
        }

        public LayoutType type;
        public float spacing = 1.5f;
        private readonly List<GameObject> items = new List<GameObject>();
        private readonly Dictionary<GameObject, float> offsets = new Dictionary<GameObject, float>();

        public void Add(GameObject go, bool atStart, float offset)
        {
            items.Remove(go);
            items.Insert(atStart ? 0 : items.Count, go);
            offsets[go] = offset;
            // Items are kept inactive while stored.
            go.SetActive(false);
            go.transform.SetParent(transform);
            Arrange();
        }

        public void Remove(GameObject go)
        {
            // Remove only takes the item out of the row; its parent, its active state and its
            // stored offset stay as they are.
            if (items.Remove(go))
                Arrange();
        }

        void Arrange()
        {
            for (int i = 0; i < items.Count; i++)
                items[i].transform.localPosition = new Vector3(i * spacing, offsets[items[i]], 0);
        }
    }
}
