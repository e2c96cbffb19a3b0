/*
 * Serializable list of the prefab identifiers placed in one cell, created holding one entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectData {

    public List<ObjectIDs> identifiersList = new List<ObjectIDs>();

    public ObjectData(ObjectIDs identifiers)
    {
        identifiersList.Add(identifiers);
    }
}
