/*
 * Serializable indexes locating one prefab in ObjectContainer; the constructor takes prefabID
 * before themeID.
 */
using UnityEngine;

[System.Serializable]
public class ObjectIDs {

	public int categoryID;
	public int prefabID;
	public int themeID;

	public ObjectIDs(int categoryID, int prefabID, int themeID)
	{
        this.categoryID = categoryID;
        this.prefabID = prefabID;
        this.themeID = themeID;
    }

}
