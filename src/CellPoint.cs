/*
 * Serializable integer grid coordinate; getWorldPosition maps it one-to-one onto world X and Y.
 */
using UnityEngine;

[System.Serializable]
public struct CellPoint
{
    public int x;
    public int y;

    public CellPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public Vector3 getWorldPosition(float z)
    {
        return new Vector3(x, y, z);
    }
}
