/*
 * Catalog of level prefabs filled in the editor, nested as categories, then themes, then prefabs;
 * ObjectIDs values index these three lists in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectContainer : MonoBehaviour {

    [System.Serializable]
    public class ObjectCategory
    {
        public string name;
        public List<ThemePrefabs> themes;

        /// <summary>
        /// These UI references are hidden from the inspector, so they can only be assigned from
        /// code.
        /// </summary>
        [HideInInspector]
        public Button showCategoryButton;
        [HideInInspector]
        public GameObject categorySrollView;
        [HideInInspector]
        public Transform contentHolder;

    }

    [System.Serializable]
    public class ThemePrefabs
    {
        public List<GameObject> prefabs;
        public string name = string.Empty;
    }

    [Tooltip("List of object categories for level editor")]
    public List<ObjectCategory> objectCategories;
}
