/*
 * Rebuilds a saved level in the scene from a map of grid cells to prefab identifiers, read from a
 * local file or an FTP download. Each prefab is placed at its cell and scenery objects are
 * gathered into levelBounds. The grid is then sized and OnLevelObjectsLoaded fires. Instance
 * points at the last loader to run Awake.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;

public class LevelLoader : MonoBehaviour
{
    public static LevelLoader Instance;

    [Tooltip("Object container prefab, the same as in level editor")]
    public ObjectContainer container;
    [Tooltip("If enabled - level will be loaded on scene start. Otherwise level can be loaded manually by LoadLevel() method")]
    public bool loadOnStart = true;

    [Tooltip("Z Position of level objects")]
    public float zIndex;

    public SpriteRenderer grid;
    public Vector2 gridSize = new Vector2(200, 50);

    [HideInInspector]
    public bool levelWasLoaded;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (loadOnStart)
            LoadLevel();
    }

    private Dictionary<CellPoint, ObjectData> levelData;
    public void LoadLevel()
    {
        string levelName = PlayerPrefs.GetString("level_name", string.Empty);
        string levelPath = PlayerPrefs.GetString("level_path", string.Empty);
        bool localGame = PlayerPrefs.GetInt("local_game", 1) == 1;


        // With no level name nothing is loaded and levelWasLoaded stays false.
        if (levelName.Length == 0) return;

        if (localGame)
        {
            // levelsDirectory is joined by plain concatenation, so it has to end with a path
            // separator.
            using (FileStream fs = new FileStream(LevelEditor.levelsDirectory + levelName + ".txt", FileMode.Open))
            {
                IFormatter formatter = new BinaryFormatter();
                // The binder is set before Deserialize so it takes part in resolving the stored
                // types.
                formatter.Binder = new LevelFileBinder();
                levelData = (Dictionary<CellPoint, ObjectData>)formatter.Deserialize(fs);
            }
        }
        else
        {
            using (Stream fs = WorkFTP.Instance.GetStream(levelPath))
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new LevelFileBinder();
                levelData = (Dictionary<CellPoint, ObjectData>)formatter.Deserialize(fs);
            }
        }

        // A default Bounds is centered on the origin with zero size, so the encapsulated box
        // always contains (0,0,0).
        levelBounds = new Bounds();
        //going through dictionary to instantiate objects from data
        foreach (CellPoint point in levelData.Keys)
        {
            Vector3 pos = new Vector3(point.x, point.y, zIndex);
            // Category, theme and prefab indexes each go through a List indexer, so an ID outside
            // the container's lists throws ArgumentOutOfRangeException.
            ObjectData data = levelData[point];
            //instantiate each object in cell (possibly 2-3 objects)
            foreach (ObjectIDs ids in data.identifiersList)
            {
                //get prefab with specified IDs
                GameObject prefab = container.objectCategories[ids.categoryID].themes[ids.themeID].prefabs[ids.prefabID];
                //instantiate prefab in world
                GameObject obj = Instantiate(prefab, pos, Quaternion.identity);

                // Player and Enemy objects stay exactly at their cell and are left out of
                // levelBounds.
                if (obj.tag != "Player" && obj.tag != "Enemy")
                {
                    Bounds objectBounds = GetObjectBounds(obj);
                    // Bounds are taken at the cell position, before the upward shift below.
                    levelBounds.Encapsulate(objectBounds);
                    Vector3 objPosition = obj.transform.position;

                    if (obj.tag != "Coin" && obj.tag != "Key")
                    {
                        // Raises the object so its bottom meets the cell's lower edge: a
                        // 3-unit-tall sprite on cell y = 4 moves to 5, so its bottom sits at 3.5.
                        objPosition.y += objectBounds.size.y / 2.0f - 0.5f;
                        obj.transform.position = objPosition;
                    }
                    else
                    {
                        obj.transform.position = pos;
                    }
                }
            }
        }

        InitGrid();

        if (OnLevelObjectsLoaded != null)
            OnLevelObjectsLoaded();

        levelWasLoaded = true;
    }

    private void InitGrid()
    {
        grid.size = gridSize;

        Vector2 dist = new Vector2(grid.bounds.size.x / 2f, grid.bounds.size.y / 2f);
        // Shifts the grid by half its size minus half a unit, and the Vector2 assignment sets z to
        // 0. A 200×50 grid starting at the origin ends at (99.5, 24.5), and each call shifts it
        // again.
        Vector2 pos = (Vector2)grid.transform.position + dist - Vector2.one / 2;
        grid.transform.position = pos;

    }

    public Bounds GetObjectBounds(GameObject go)
    {
        // A root SpriteRenderer wins outright. Otherwise the box starts as a zero-size point at
        // the object's position and grows over the child sprites, so with no sprites it stays that
        // point.
        if (go.GetComponent<SpriteRenderer>())
            return go.GetComponent<SpriteRenderer>().bounds;

        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        SpriteRenderer[] renderers = go.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in renderers)
        {
            bounds.Encapsulate(sr.bounds);
        }

        return bounds;
    }

    public delegate void LevelLoadedAction();
    /// <summary>
    /// Static, so handlers stay subscribed across loader instances; it fires after the grid is set
    /// up but before levelWasLoaded becomes true.
    /// </summary>
    public static event LevelLoadedAction OnLevelObjectsLoaded;

    [HideInInspector]
    public Bounds levelBounds;
}
