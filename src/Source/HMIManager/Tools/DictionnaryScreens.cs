/*
 * Indexes screens two ways at once: a flat map from screen id to screen, and a map from UI owner
 * to that owner's own id map. Adding a screen writes to both maps. RemoveUIOwner releases,
 * destroys and disposes each of an owner's screens before dropping them from both. Lookups return
 * null for unknown keys, except the indexer, which throws.
 */
using System.Collections;
using System.Collections.Generic;

namespace HMIManager
{
    public class DictionnaryScreens : IEnumerable
    {
        /// <summary>
        /// Keyed by screen id alone, so ids must be unique across all owners. A repeated id makes
        /// Add throw ArgumentException.
        /// </summary>
        private readonly Dictionary<string, ScreenData> screensByIdsMap = new Dictionary<string, ScreenData>();
        private readonly Dictionary<string, Dictionary<string, ScreenData>> screensByIdsMapByUIOwner = new Dictionary<string, Dictionary<string, ScreenData>>();

        public ICollection Keys { get { return screensByIdsMap.Keys; } }
        public ICollection Values { get { return screensByIdsMap.Values; } }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown id, whereas GetScreenData returns null.
        /// </summary>
        public object this[string key] { get { return screensByIdsMap[key]; } }

        /// <summary>
        /// Tests an owner id, not a screen id, although Keys, Values and the indexer work on screen
        /// ids. Use GetScreenData to test for a screen.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return screensByIdsMapByUIOwner.ContainsKey(key);
        }

        public Dictionary<string, ScreenData> GetScreenIdsList()
        {
            return screensByIdsMap;
        }

        /// <summary>
        /// Registers a whole group and copies its entries into the flat map. The public Add passes
        /// an empty group, so nothing is copied then, and that group object becomes the owner's
        /// live map.
        /// </summary>
        private void Add(string uiOwner, Dictionary<string, ScreenData> screensList)
        {
            screensByIdsMapByUIOwner.Add(uiOwner, screensList);
            foreach (KeyValuePair<string, ScreenData> kvp in screensList)
            {
                screensByIdsMap.Add(kvp.Key, kvp.Value);
            }
        }

        public Dictionary<string, Dictionary<string, ScreenData>> GetUIOwnersList()
        {
            return screensByIdsMapByUIOwner;
        }

        /// <summary>
        /// Creates the owner's group on first use, then adds the screen under its Id both in the
        /// group and in the flat map.
        /// </summary>
        public void Add(string uiOwnerId, ScreenData screenData)
        {
            if (!screensByIdsMapByUIOwner.ContainsKey(uiOwnerId))
            {
                Dictionary<string, ScreenData> list = new Dictionary<string, ScreenData>();
                Add(uiOwnerId, list);
            }

            screensByIdsMapByUIOwner[uiOwnerId].Add(screenData.Id, screenData);
            screensByIdsMap.Add(screenData.Id, screenData);
        }

        public void Clear()
        {
            screensByIdsMapByUIOwner.Clear();
            screensByIdsMap.Clear();
        }

        /// <summary>
        /// Returns the owner's live map, or null for an unknown owner.
        /// </summary>
        public Dictionary<string, ScreenData> GetScreensByUIOwner(string uiOwner)
        {
            Dictionary<string, ScreenData> screensList = null;
            if (screensByIdsMapByUIOwner.ContainsKey(uiOwner))
            {
                screensList = screensByIdsMapByUIOwner[uiOwner];
            }

            return screensList;
        }

        /// <summary>
        /// Unknown owners are ignored. Each screen is released first, which unloads its panel; then
        /// the panel's layout is destroyed and the panel disposed. Null entries are only removed
        /// from the flat map.
        /// </summary>
        public void RemoveUIOwner(string uiOwner)
        {
            if (screensByIdsMapByUIOwner.ContainsKey(uiOwner))
            {
                foreach (KeyValuePair<string, ScreenData> kvp2 in screensByIdsMapByUIOwner[uiOwner])
                {
                    if (kvp2.Value != null)
                    {
                        kvp2.Value.Release();
                        if (kvp2.Value.Panel != null)
                        {
                            kvp2.Value.Panel.DestroyLayout();
                            kvp2.Value.Panel.Dispose();
                        }
                    }
                    if (screensByIdsMap.ContainsKey(kvp2.Key))
                    {
                        screensByIdsMap.Remove(kvp2.Key);
                    }
                }
            }


            if (screensByIdsMapByUIOwner.ContainsKey(uiOwner))
            {
                screensByIdsMapByUIOwner[uiOwner].Clear();
                screensByIdsMapByUIOwner.Remove(uiOwner);
            }
        }

        public ScreenData GetScreenData(string screenId)
        {
            ScreenData retVal = null;
            if (screensByIdsMap.ContainsKey(screenId))
            {
                retVal = screensByIdsMap[screenId];
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when either the owner or the id is unknown. A screen registered under
        /// another owner is not found here.
        /// </summary>
        public ScreenData GetScreenData(string uiOwner, string id)
        {
            ScreenData retVal = null;
            if (screensByIdsMapByUIOwner.ContainsKey(uiOwner))
            {
                if (GetScreensByUIOwner(uiOwner).ContainsKey(id))
                {
                    retVal = GetScreensByUIOwner(uiOwner)[id];
                }
            }

            return retVal;
        }

        /// <summary>
        /// Enumerates the flat map, so each item is a KeyValuePair&lt;string, ScreenData&gt; boxed
        /// as object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return screensByIdsMap.GetEnumerator();
        }
    }
}
