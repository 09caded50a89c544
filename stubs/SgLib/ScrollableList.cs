// Stand-in for the SgLib scrollable list: it opens from its prefab, prints its title and items, and raises
// ItemSelected when the host picks an item, then closes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SgLib.UI
{
    public class ScrollableList : MonoBehaviour
    {
        public event Action<ScrollableList, string, string> ItemSelected;
        public string title;
        public Dictionary<string, string> items = new Dictionary<string, string>();

        public static ScrollableList Create(GameObject listPrefab, string title, Dictionary<string, string> items)
        {
            GameObject go = Instantiate(listPrefab);
            ScrollableList list = go.GetComponent<ScrollableList>() ?? go.AddComponent<ScrollableList>();
            list.title = title;
            list.items = items;
            Debug.Log("List: " + title);
            foreach (KeyValuePair<string, string> item in items) Debug.Log("  " + item.Key + " (" + item.Value + ")");
            return list;
        }

        /// <summary>Picks the item with this title, as a tap on it does.</summary>
        public void Pick(string itemTitle)
        {
            if (!items.TryGetValue(itemTitle, out string subtitle))
            {
                Debug.Log("The list holds no item " + itemTitle + ".");
                return;
            }
            ItemSelected?.Invoke(this, itemTitle, subtitle);
            Destroy(gameObject);
        }
    }
}
