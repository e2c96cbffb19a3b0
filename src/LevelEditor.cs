/*
 * Runs a touch-driven, grid-based level editor in which the player picks prefabs from category and
 * theme lists and paints or erases them on whole-unit cells. Start builds the grid, camera and
 * menus, then loads either a saved level or the preloaded objects; Update passes input to drawing
 * or erasing according to the current tool. Each object placed or removed through the editor is
 * mirrored in levelData, a map from cell to object identifiers, and that map is all that is
 * written to and read from a level file. The preparePlay and prepareExit flags carry a pending
 * action across the save-name dialog, so its confirm and cancel handlers know whether to continue
 * to the game or the menu. A banner may be created in Start, and each scene change destroys it
 * first when hasBanner is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class LevelEditor : MonoBehaviour
{
	[Tooltip("The game type affects the ability to draw sprites over other sprites")]
	public GameType gameType;
	[Tooltip("Grid object of level editor")]
	public SpriteRenderer grid;
	[Tooltip("Root UI object for scroll views with level object lists")]
	public Transform objectListRoot;
	[Tooltip("Root object for category buttons")]
	public Transform categoriesPanel;
	[Tooltip("Prefab of container with references to objects which can be used to draw level")]
	public ObjectContainer container;
	[Tooltip("Prefab of button for categories of level objects")]
	public GameObject categoryButtonTemplate;
	[Tooltip("Prefab of object selection scrollview")]
	public GameObject categoryScrollViewTemplate;
	[Tooltip("Prefab of scrollview item button")]
	public GameObject categoryScrollViewButtonTemplate;
	[Tooltip("Prefab of scrollview theme button")]
	public GameObject categoryThemeButtonTemplate;
	[Tooltip("Icon image of current drawing object")]
	public Image currentObjectIcon;
	[Tooltip("Count of horizontal and vertical cells in grid")]
	public Vector2 gridSize = new Vector2(10, 10);
	[Tooltip("Color of selected category buttons")]
	public Color selectedCategoryButtonColor = Color.green;
	[Tooltip("Color of selected theme button")]
	public Color selectedThemeButtonColor = Color.green;
	[Tooltip("List of tool buttons in tools panel")]
	public ToolSelectionButton[] toolButtons;
	[Tooltip("Name of scene to play the created level")]
	public string gameSceneName = "Game";
	public string menuSceneName = "Menu";
	[Tooltip("List of objects which should be spawned in new level before player started to edit it")]
	public List<PreloadedObject> preloadedObjects;
	[Tooltip("Tags of objects which can be drawn only once")]
	public List<string> limitedTags;
	[Tooltip("Tags of required objects in level")]
	public List<string> requiredTags;
	[Tooltip("Text object to show notifications")]
	public Text notificationText;
	[Tooltip("Save menu root object")]
	public BaseMenu savePanel;
	[Tooltip("Save menu root object")]
	public BaseMenu exitPanel;
	[Tooltip("Input field to enter the level name")]
	public InputField levelSaveInput;
	[Tooltip("Event system for UI objects")]
	public EventSystem eventSystem;

    public GameObject joystick;
    /// <summary>
    /// While true, EditorActions ignores input, so taps on an open panel or list do not paint the
    /// grid.
    /// </summary>
    bool isUIOpened;
    private const string MY_BANNERS_ANDROID_UNIT_ID = "YOUR_ANDROID_BANNER_UNIT_ID";
    private const string MY_BANNERS_IOS_UNIT_ID = "YOUR_IOS_BANNER_UNIT_ID";
    /// <summary>
    /// Created at most once in Start; hasBanner tells the scene-change handlers to destroy it
    /// before loading another scene.
    /// </summary>
    private GoogleMobileAdBanner banner;
    private bool hasBanner;

    /// <summary>
    /// Level files are stored here as the name plus ".txt"; the trailing slash lets callers append
    /// the file name directly.
    /// </summary>
    public static string levelsDirectory 
	{ 
		get {
			return Application.persistentDataPath + "/"; 
		} 
	}
	LevelEditorCamera editorCamera;
	/// <summary>
	/// Theme used to fill each category's object list when the menu is first built.
	/// </summary>
	int currentThemeID;
	[HideInInspector]
	public EditorMode currentMode;
	/// <summary>
	/// Z of the grid after InitGrid, used as the depth of every cell world position while drawing.
	/// </summary>
	float zPosition;
	[Serializable]
	public class PreloadedObject
	{
		public GameObject objectPrefab;
		public CellPoint objectPosition;
	}
	/// <summary>
	/// Values double as indexes into toolButtons and as the integers passed to
	/// ToolButtonClickEvent.
	/// </summary>
	public enum EditorMode{
		Draw = 0,
		Erase = 1,
		View = 2
	}
	public enum GameType{
		SideScroller = 0,
		TopDown = 1
	}
	/// <summary>
	/// Holds the object chosen for drawing: the source prefab, its identifiers, and a template
	/// GameObject that is cloned for each placed instance. The template carries a sprite and a
	/// BoxCollider2D, so the placement maths and overlap tests can use its bounds.
	/// </summary>
	class LevelObject
	{
		public GameObject prefab;
		public ObjectIDs ids;
		public GameObject spriteObject;
            public string tag = "Untagged";

        public LevelObject()
		{
			
		}

		/// <summary>
		/// Rebuilds the template from the prefab, destroying the previous template if one is still
		/// referenced. The collider is added after the sprite is set so it takes the sprite's size,
		/// which the positioning methods depend on. Scale, sorting order and tag are copied so
		/// clones look like the prefab and are classified the same way.
		/// </summary>
		public void Init(GameObject objectPrefab, ObjectIDs identifiers)
		{
			prefab = objectPrefab;
			ids = identifiers;
			if (spriteObject) Destroy(spriteObject);
			spriteObject = new GameObject (this.prefab.name);
			Sprite sprite = GetObjectSprite(prefab);
			spriteObject.AddComponent <SpriteRenderer>().sprite = sprite;
			spriteObject.AddComponent <BoxCollider2D> ();
			spriteObject.transform.localScale = this.prefab.transform.localScale;
                spriteObject.transform.position = Vector3.one * 10000;
                if (this.prefab.GetComponent<SpriteRenderer>())
                {
                    spriteObject.GetComponent<SpriteRenderer>().sortingOrder = this.prefab.GetComponent<SpriteRenderer>().sortingOrder;
                }
                tag = this.prefab.tag;
		}

		/// <summary>
		/// The clone is named after the prefab followed by "(Clone)", which EraseObject matches
		/// against.
		/// </summary>
		public GameObject CreateInstance(Vector3 position)
		{
			Vector3 spritePosition = getSpriteObjectPositionInCell(position);
			GameObject instance = GameObject.Instantiate (spriteObject, spritePosition, Quaternion.identity);
                instance.tag = tag;
			return instance;
		}

		/// <summary>
		/// Raises the object so its bottom edge rests on the bottom of the one-unit cell. For a
		/// collider 3 high and a cell centre at y=2, y becomes 2+1.5-0.5=3, so the bottom lands at
		/// 1.5. Objects tagged Coin or Key stay centred in the cell.
		/// </summary>
		public Vector3 getSpriteObjectPositionInCell(Vector3 position)
		{
			BoxCollider2D spriteCollider = spriteObject.GetComponent <BoxCollider2D> ();
                if (tag != "Coin" && tag != "Key")
                {
                    position.y += spriteCollider.bounds.size.y / 2 - 0.5f;
                }
			return position;
		}

		/// <summary>
		/// Reverses the offset of getSpriteObjectPositionInCell using the instance's own collider,
		/// then rounds to the nearest cell: an instance centred at y=3 with height 3 maps back to
		/// cell y=2.
		/// </summary>
		public CellPoint getInstanceCell(GameObject instance)
		{
			Vector3 cellPosition = instance.transform.position;
			BoxCollider2D instanceCollider = instance.GetComponent <BoxCollider2D> ();
			cellPosition.y -= instanceCollider.bounds.size.y / 2 - 0.5f;
			return new CellPoint (Mathf.RoundToInt (cellPosition.x), Mathf.RoundToInt (cellPosition.y));
		}

		/// <summary>
		/// Tests the space the template would occupy with a box scaled to 85% of its collider, e.g.
		/// 0.85 by 0.85 for a 1 by 1 collider. Any overlapping 2D collider blocks placement, except
		/// when the only hit carries this object's tag and that tag is in singleTags, so a limited
		/// object can be placed over its existing instance.
		/// </summary>
		public bool canFitInCell(Vector3 position, List<string> singleTags)
		{
			Vector3 objectPosition = getSpriteObjectPositionInCell (position);
			Vector3 objectSize = spriteObject.GetComponent <BoxCollider2D> ().bounds.size;
			Collider2D[] results = Physics2D.OverlapBoxAll (objectPosition, objectSize * 0.85f, 0);
			if (results.Length == 1 && results [0].tag == tag && singleTags.Contains (results [0].tag)) {
				return true;
			}
			if (results.Length > 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// A prefab without a SpriteRenderer must carry an EditorSprite component, whose sprite is
		/// used for both the icon and the template.
		/// </summary>
		public Sprite GetObjectSprite(GameObject go)
		{
			if (go.GetComponent <SpriteRenderer> ()) {
				return go.GetComponent <SpriteRenderer> ().sprite;
			} else {
				return go.GetComponent <EditorSprite> ().editorSprite;
			}
		}

		/// <summary>
		/// Drops the references without destroying the template, leaving spriteObject null, so
		/// EditorActions treats no object as selected.
		/// </summary>
		public void Reset()
		{
			this.prefab = null;
			this.spriteObject = null;
		}
    }
	/// <summary>
	/// Set in Awake to the most recently awoken editor.
	/// </summary>
	public static LevelEditor Instance;
	/// <summary>
	/// -1 means no category list is open; HideObjectsCategory ignores negative IDs.
	/// </summary>
	int currentCategoryID = -1;
	Color defaultCategoryButtonColor = Color.white;
	Color defaultThemeButtonColor = Color.white;
	List<GameObject> categoryScrollViews;
	LevelObject currentObject = new LevelEditor.LevelObject();
	/// <summary>
	/// Cell to identifier list; this dictionary is exactly what SaveLevel serializes and
	/// LoadEditorLevel restores.
	/// </summary>
	Dictionary<CellPoint, ObjectData> levelData = new Dictionary<CellPoint, ObjectData>();

	void Awake()
	{
		Instance = this;
		UpdatePixelDrag(Screen.dpi);
	}

	int referenceDPI = 100;
	float referencePixelDrag = 8;

	//Currently, its not being called on runtime, just on Awake() method.
	//Needed, because on Android Pie and NotchPho tablets, drags were super small (screen.dpi=300)
	void UpdatePixelDrag(float screenDpi)
	{
		// Scales the threshold linearly from 8 pixels at 100 dpi: a 300 dpi screen gives 300/100*8
		// = 24 pixels, and a reported dpi of 0 gives 0.
		eventSystem.pixelDragThreshold = Mathf.RoundToInt(screenDpi / referenceDPI * referencePixelDrag);
	}

	void Start ()
	{
		// InitGrid must run before InitCamera, which hands the resized and moved grid to
		// SetCameraBounds.
		InitGrid();
		InitCamera();
		InitMenu();
		LoadEditorLevel();
        // The banner is suppressed when the no_ads preference is set or there is no network.
        bool showBanner = PlayerPrefs.GetInt("no_ads", 0) == 0;
        if (!GoogleMobileAd.IsInited)
        {
            GoogleMobileAd.Init();
        }

        if (Application.internetReachability == NetworkReachability.NotReachable) showBanner = false;
        GoogleMobileAd.SetBannersUnitID(LevelEditor.MY_BANNERS_ANDROID_UNIT_ID, LevelEditor.MY_BANNERS_IOS_UNIT_ID, string.Empty);

        GoogleMobileAd.AddTestDevice("YOUR_TEST_DEVICE_ID");
        // Random.Range with integer bounds excludes the upper bound, so this passes in about one
        // start out of five, and only when no banner with index 0 exists yet.
        if (showBanner && UnityEngine.Random.Range(0, 5) == 1 && GoogleMobileAd.GetBanner(0) == null)
        {
            banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.BANNER);
            banner.Show();
            hasBanner = true;
        }
    }

	void InitGrid()
	{
		// Resizes the grid sprite to gridSize, then moves it by half its world bounds minus half
		// its unscaled size. At unit scale the two halves cancel and the grid stays put; at scale
		// 2 with a 10 by 10 grid the bounds are 20, so the shift is 10 - 5 = 5 on each axis.
		grid.size = gridSize;
		Vector2 bgSize = new Vector2 (grid.bounds.size.x / 2, grid.bounds.size.y / 2);
		Vector2 spriteSize = new Vector2 (grid.bounds.size.x / grid.transform.localScale.x, grid.bounds.size.y / grid.transform.localScale.y);
		Vector2 result = (Vector2)(grid.transform.position) + bgSize - spriteSize / 2;
		grid.transform.position = result;
		zPosition = grid.transform.position.z;
	}

	void InitCamera()
	{
		// Places the camera so the area of getWidth by getHeight starts at (-0.5, -0.5), the outer
		// corner of cell (0, 0): for 16 and 9 the camera goes to (7.5, 4).
		editorCamera = FindObjectOfType <LevelEditorCamera> ();
		Vector2 vSize = new Vector2 (editorCamera.getWidth(), editorCamera.getHeight ());
		Vector3 result = Vector2.zero + vSize / 2 - Vector2.one / 2;
		result.z = editorCamera.transform.position.z;
		editorCamera.transform.position = result;
		editorCamera.SetCameraBounds (grid);
	}

	void InitMenu()
	{
		categoryScrollViews = new List<GameObject> ();
		// For each category, builds a toggle button with a translated name, a hidden scroll view,
		// theme buttons when there is more than one theme, and one selection button per prefab.
		// The references are stored back on the category for ShowObjectsCategory and
		// HideObjectsCategory.
		for (int i = 0; i < container.objectCategories.Count; i++)
		{
			Button categoryButton = GameObject.Instantiate (categoryButtonTemplate, categoriesPanel).GetComponent <Button> ();
			categoryButton.GetComponentInChildren <Text> ().text = I2.Loc.LocalizationManager.GetTranslation (container.objectCategories [i].name);
			// Copied into a local because a C# for-loop variable is shared across iterations; a
			// lambda that captured i would see its final value.
			int categoryID = i;
			categoryButton.onClick.AddListener (() =>
					{
						if (currentCategoryID != categoryID)
						{
							ShowObjectsCategory (categoryID);
						} else {
							HideObjectsCategory (categoryID);
						}
					});
			GameObject scrollView = GameObject.Instantiate (categoryScrollViewTemplate, objectListRoot);
			Transform contentHolder = scrollView.GetComponentInChildren <GridLayoutGroup> ().transform;
			// With a single theme there is nothing to switch, so no theme buttons are created.
			if (container.objectCategories [i].themes.Count > 1)
			{
				Transform themeButtonsRoot = scrollView.GetComponentInChildren <HorizontalLayoutGroup> ().transform;
				for (int j = 0; j < container.objectCategories [i].themes.Count; j++)
				{
					GameObject go = GameObject.Instantiate (categoryThemeButtonTemplate, themeButtonsRoot);
					int themeID = j;
					Button buttonComponent = go.GetComponent <Button> ();
					buttonComponent.onClick.AddListener (() =>
							{
								ChangeTheme (themeButtonsRoot, buttonComponent, categoryID, themeID);
							});
					go.GetComponentInChildren <Text> ().text = container.objectCategories [i].themes[j].name;
					if (j == 0) buttonComponent.image.color = selectedThemeButtonColor;
				}
			}
			GameObject[] prefabs = container.objectCategories [i].themes [this.currentThemeID].prefabs.ToArray ();
			for (int j = 0; j < prefabs.Length; j++)
			{
				ObjectSelectionButton selectionButton = GameObject.Instantiate (categoryScrollViewButtonTemplate, contentHolder).GetComponent <ObjectSelectionButton> ();
				selectionButton.SetIcon (currentObject.GetObjectSprite(prefabs [j]));
				selectionButton.objectPrefab = prefabs [j];
				// ObjectIDs takes the category, prefab and theme indexes in that order, the same
				// order FindObjectInContainer uses.
				selectionButton.objectIDs = new ObjectIDs(i, j, this.currentThemeID);
				selectionButton.GetComponent <Button> ().onClick.AddListener (() =>
						{
							SelectDrawObject (selectionButton);
						});
			}
			categoryScrollViews.Add (scrollView);
			scrollView.SetActive (false);
			container.objectCategories [i].showCategoryButton = categoryButton;
			container.objectCategories [i].categorySrollView = scrollView;
			container.objectCategories [i].contentHolder = contentHolder;
		}
		// Read from the templates after the loop so HideObjectsCategory and ChangeTheme can
		// restore the original colours.
		defaultCategoryButtonColor = categoryButtonTemplate.GetComponent <Button> ().image.color;
		defaultThemeButtonColor = categoryThemeButtonTemplate.GetComponent <Button> ().image.color;
		// Highlights the tool of the starting mode, relying on toolButtons being in EditorMode
		// order.
		toolButtons [(int)currentMode].Select ();
	}

	void ShowObjectsCategory(int categoryID)
	{
		// Closes whichever list is open first, so at most one category view is visible.
		HideObjectsCategory (currentCategoryID);
		currentCategoryID = categoryID;
		container.objectCategories [categoryID].showCategoryButton.image.color = selectedCategoryButtonColor;
		container.objectCategories [categoryID].categorySrollView.SetActive (true);
        isUIOpened = true;
	}

	void HideObjectsCategory(int categoryID)
	{
        if (categoryID < 0)
        {
            return;
        }
        // Clears the selection only when the hidden list is the open one; ShowObjectsCategory
        // calls this with the previous ID before storing the new one.
        if (currentCategoryID == categoryID)
		{
			currentCategoryID = -1;
		}
		container.objectCategories [categoryID].showCategoryButton.image.color = defaultCategoryButtonColor;
		container.objectCategories [categoryID].categorySrollView.SetActive (false);
        isUIOpened = false;
    }

	void SelectDrawObject(ObjectSelectionButton button)
	{
		currentObject.Init (button.objectPrefab, button.objectIDs);
        SetObjectIconEnabled(true);
		currentObjectIcon.sprite = button.iconImage.sprite;
		HideObjectsCategory (currentCategoryID);
		// For a limited tag, an existing instance is swapped for the newly selected variant in the
		// same cell, in both the scene and levelData, so switching variants does not leave two
		// objects with that tag.
		if (limitedTags.Contains (currentObject.tag))
		{
			GameObject obj = GameObject.FindWithTag (currentObject.tag);
			if (obj)
			{
				CellPoint cell = currentObject.getInstanceCell (obj);
				RemoveCellData (cell, prefab => prefab.tag == currentObject.tag);
				Destroy (obj);
				currentObject.CreateInstance (cell.getWorldPosition (zPosition));
				SaveCellData (cell);
			}
		}
	}

	void Update()
	{
		EditorActions ();
	}

	void DebugLevelData()
	{
		Debug.Log ("----------------start------------------");
		foreach (CellPoint key in levelData.Keys)
		{
			Debug.Log (key.getWorldPosition(1) + "  " + container.objectCategories [levelData [key].identifiersList [0].categoryID].name);
		}
		Debug.Log ("----------------end------------------");
	}

	void EditorActions()
	{
		if (isUIOpened) return;
		switch(currentMode){
		case EditorMode.Draw:
			// Painting needs exactly one touch that is not over UI, an object selected, a hit on
			// the grid and a finger other than the joystick's. It runs on the Began and Moved
			// phases, so dragging paints cells along the path.
			if (Input.touchCount == 1 && !IsOverUI(Input.touches[0].position))
			{
				if (currentObject.spriteObject && isClickOnGrid (Input.touches[0].position))
					{
						Touch touch = Input.GetTouch (0);
						if (editorCamera.mobileJoystick.pointerID != touch.fingerId)
						{
							if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
							{
								DrawObject ();
							}
						}
					}
			}
			break;
		case EditorMode.Erase:
			// EraseObject checks its own click condition each frame.
			EraseObject ();
			break;
		case EditorMode.View:
			break;
		}
	}

    //New pc fix
    public bool IsOverUI(Vector3 pos)
    {
        // Point Data setup
        var ped = new PointerEventData(EventSystem.current);
        ped.position = pos;

        //RaycastResult
        List<RaycastResult> results = new List<RaycastResult>();
        // Runs every UI raycaster of the current EventSystem at the screen point; the loop returns
        // true on the first hit that has a CanvasRenderer.
        EventSystem.current.RaycastAll(ped, results);
        if (results.Count > 0)
        {
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.GetComponent<CanvasRenderer>())
                {
                    return true;
                }
            }
        }
        return false;
    }


    void DrawObject()
	{
		// The cell is the world point rounded to whole units, so cells are one unit wide and
		// centred on integers: x=2.4, y=-0.6 gives cell (2, -1). The point comes from
		// Input.mousePosition, not from the touch tested in EditorActions.
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		CellPoint cell = new CellPoint (Mathf.RoundToInt (mousePosition.x), Mathf.RoundToInt (mousePosition.y));
		if (canDrawInCell(cell))
		{
			// In side-scroller levels an object that spans several cells must also not overlap any
			// existing collider.
			if (gameType == GameType.SideScroller && !currentObject.canFitInCell(cell.getWorldPosition(zPosition), limitedTags))
			{
				ShowNotification(I2.Loc.LocalizationManager.GetTranslation ("CANT_PLACE"));
				return;
			}
			// A limited object already in the scene is moved to the new cell rather than
			// duplicated; its old cell entry is removed before the new one is added.
			if (limitedTags.Contains (currentObject.tag) && GameObject.FindGameObjectsWithTag (currentObject.tag).Length > 0)
			{
				GameObject previousItem = GameObject.FindWithTag (currentObject.tag);
				CellPoint cellPoint = currentObject.getInstanceCell (previousItem);
				RemoveCellData (cellPoint, prefab => prefab.tag == currentObject.tag);
				Vector3 pos = cell.getWorldPosition (zPosition);
				previousItem.transform.position = currentObject.getSpriteObjectPositionInCell (pos);
				SaveCellData (cell);
			} else {
				currentObject.CreateInstance (cell.getWorldPosition (zPosition));
				SaveCellData (cell);
			}
		}
	}

	void SaveCellData(CellPoint cell)
	{
		// SideScroller uses Dictionary.Add, which throws on an existing key, so in that mode the
		// cell has to be free; DrawObject checks this with canDrawInCell. TopDown appends to the
		// cell's list, so several objects can share a cell.
		if (gameType == GameType.SideScroller)
		{
			levelData.Add (cell, new ObjectData (currentObject.ids));
		} else if (gameType == GameType.TopDown) {
			if (levelData.ContainsKey (cell))
			{
				levelData [cell].identifiersList.Add (currentObject.ids);
			} else {
				levelData.Add (cell, new ObjectData (currentObject.ids));
			}
		}
	}

	void RemoveCellData(CellPoint cell, Func<GameObject, bool> isRemovedObject)
	{
		// In TopDown only the first identifier whose prefab satisfies the predicate is removed,
		// and the cell stays while other identifiers remain; if none matches, Find yields null and
		// Remove changes nothing. In SideScroller, or once the list is empty, the whole cell is
		// dropped, which does nothing for an absent key.
		if (gameType == GameType.TopDown && levelData.ContainsKey (cell))
		{
			List<ObjectIDs> identifiers = levelData [cell].identifiersList;
			identifiers.Remove (identifiers.Find (ids => isRemovedObject (container.objectCategories [ids.categoryID].themes [ids.themeID].prefabs [ids.prefabID])));
			if (identifiers.Count > 0) return;
		}
		levelData.Remove (cell);
	}

	bool canDrawInCell(CellPoint cell)
	{
		// SideScroller blocks any occupied cell; TopDown blocks a cell only when it already holds
		// identifiers equal to the current ones, so the same object is not stacked twice.
		if (gameType == GameType.SideScroller)
		{
			if (levelData.ContainsKey (cell)) return false;
		} else if (gameType == GameType.TopDown) {
			if (levelData.ContainsKey (cell) && levelData [cell].identifiersList.Contains (currentObject.ids))
			{
				return false;
			}
		}
		return true;
	}

	bool isClickOnGrid(Vector3 screenPosition)
	{	
		// Uses 3D physics, so only a 3D collider tagged Grid counts; the BoxCollider2D on placed
		// objects is not hit by this ray.
		Ray ray = Camera.main.ScreenPointToRay (screenPosition);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit) && hit.collider && hit.collider.tag == "Grid")
		{		
			return true;
		}
		return false;
	}

	void EraseObject()
	{
		if (Input.GetMouseButtonDown (0))
		{
			// A 2D raycast with a zero direction acts as a point test at the clicked world
			// position.
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit.collider)
			{
				CellPoint cell = currentObject.getInstanceCell (hit.collider.gameObject); 
                    Debug.Log(cell.getWorldPosition(11));
				// In TopDown the predicate picks the identifier whose prefab name plus "(Clone)"
				// equals the hit object's name, e.g. prefab "Box" matches instance "Box(Clone)",
				// so stacked objects in one cell are removed one at a time.
				RemoveCellData (cell, prefab => prefab.name + "(Clone)" == hit.collider.name);
				Destroy (hit.collider.gameObject);
			}
		}
	}

	public void ToolButtonClickEvent(int editorModeID)
	{
		// Tool IDs are EditorMode values; the joystick is hidden only in View mode.
		toolButtons [(int)currentMode].Deselect ();
		currentMode = (EditorMode)editorModeID;
		toolButtons [(int)currentMode].Select ();
        if (currentMode == EditorMode.View)
        {
            joystick.SetActive(false);

        } else
        {
            joystick.SetActive(true);
        }
	}

	void ChangeTheme(Transform buttonHolder, Button themeButton, int categoryID, int themeID)
	{
		// Destroys the current selection buttons and refills the list with the chosen theme's
		// prefabs; Destroy takes effect at the end of the frame, after the new buttons are added.
		// The new buttons carry the chosen theme in their ObjectIDs, so that theme is what gets
		// saved for objects drawn from them.
		Transform contentHolder = categoryScrollViews [categoryID].GetComponentInChildren <GridLayoutGroup> ().transform;
		ObjectSelectionButton[] currentObjects = contentHolder.GetComponentsInChildren <ObjectSelectionButton> ();
		foreach (var btn in currentObjects)
		{
			Destroy (btn.gameObject);
		}
		GameObject[] prefabs = container.objectCategories [categoryID].themes [themeID].prefabs.ToArray ();
		Debug.Log(prefabs.Length);
		for (int j = 0; j < prefabs.Length; j++)
		{
			ObjectSelectionButton selectionButton = GameObject.Instantiate (categoryScrollViewButtonTemplate, contentHolder).GetComponent <ObjectSelectionButton> ();
			selectionButton.SetIcon (currentObject.GetObjectSprite(prefabs [j]));
			selectionButton.objectPrefab = prefabs [j];
                selectionButton.objectIDs = new ObjectIDs(categoryID, j, themeID);
			selectionButton.GetComponent <Button> ().onClick.AddListener (() =>
					{
						SelectDrawObject (selectionButton);
					});
		}
		// Every button under the theme holder is reset before the clicked one is highlighted.
		Button[] buttons = buttonHolder.GetComponentsInChildren <Button> ();
		foreach (Button btn in buttons)
		{
			btn.image.color = defaultThemeButtonColor;
		}
		themeButton.image.color = selectedThemeButtonColor;
	}

	void SetObjectIconEnabled(bool enabled)
	{
		// Toggles the icon's parent, so the whole current-object panel appears once an object is
		// chosen.
		currentObjectIcon.transform.parent.gameObject.SetActive (enabled);
	}

	void ShowNotification(string text)
	{
		notificationText.text = text;
		notificationText.GetComponent <Animation> ().Play ("ShowNotification");
	}

	void LoadEditorLevel()
	{
		// The stored name may include an extension, which is stripped before ".txt" is appended.
		string fileName = Path.GetFileNameWithoutExtension (PlayerPrefs.GetString ("level_name", string.Empty));
            Debug.Log(fileName);
		if (!Directory.Exists (levelsDirectory))
		{
			Directory.CreateDirectory (levelsDirectory);
		}
		// With no name or no file, a new level is seeded from preloadedObjects, and each object is
		// recorded in levelData with identifiers found by reference in the container.
		if (fileName.Length == 0 || !File.Exists (levelsDirectory + fileName + ".txt"))
		{
			foreach (PreloadedObject preloadedObject in preloadedObjects)
			{
				ObjectIDs ids = FindObjectInContainer (preloadedObject.objectPrefab);
                    Debug.Log("kbg "+ ids);
                currentObject.Init (preloadedObject.objectPrefab, ids);
				Vector3 position = new Vector3 (preloadedObject.objectPosition.x, preloadedObject.objectPosition.y, grid.transform.position.z);
				currentObject.CreateInstance (position);
				SaveCellData (preloadedObject.objectPosition);
			}
			// Loading uses currentObject as a scratch template; resetting it leaves no object
			// selected, so the player must pick one before drawing.
			currentObject.Reset ();
		} else
		{
			// Otherwise the binary-serialized dictionary is read through LevelFileBinder, and each
			// stored identifier is instantiated at its cell, so a TopDown cell holding several
			// identifiers gets one instance per entry.
			using (Stream stream = new FileStream (levelsDirectory + fileName + ".txt", FileMode.Open))
			{
				IFormatter formatter = new BinaryFormatter();
				formatter.Binder = new LevelFileBinder();
				levelData = (Dictionary<CellPoint, ObjectData>)formatter.Deserialize (stream);
			}
			foreach (CellPoint cellPoint in levelData.Keys)
			{
				Vector3 position = new Vector3 (cellPoint.x, cellPoint.y, grid.transform.position.z);
				foreach (ObjectIDs ids in levelData [cellPoint].identifiersList)
				{
					GameObject obj = container.objectCategories [ids.categoryID].themes [ids.themeID].prefabs [ids.prefabID];
					currentObject.Init (obj, ids);
					currentObject.CreateInstance (position);
				}
			}
			currentObject.Reset ();
		}
	}

	void SaveLevel(string levelName, bool prepareUpload)
	{
		// FileMode.Create overwrites an existing file of the same name. The name is kept in
		// level_name, so later saves skip the name dialog, and local_game is set to 1.
		using (Stream stream = new FileStream (levelsDirectory + levelName + ".txt", FileMode.Create))
		{
			IFormatter formatter = new BinaryFormatter();
			formatter.Serialize (stream, levelData);
            }
            PlayerPrefs.SetString("level_name", levelName);
            PlayerPrefs.SetInt("local_game", 1);
        // The Saved notice appears only when neither preparePlay nor prepareUpload is set.
        if (!preparePlay && !prepareUpload)
			ShowNotification (I2.Loc.LocalizationManager.GetTranslation ("SAVED"));
	}

	//Play level button event
	public void PlayButtonEvent ()
	{
		// Without a stored name, the save dialog opens and preparePlay makes
		// ConfirmLevelNameButtonEvent load the game scene after saving; otherwise the level is
		// saved under its current name and the game scene loads at once.
		HideObjectsCategory (currentCategoryID);
		if (!isRequiredObjectsAdded()) return;

		string fileName = PlayerPrefs.GetString ("level_name", string.Empty);
		if (fileName.Length == 0)
		{
			savePanel.Show ();
			preparePlay = true;
		} else
		{
			SaveLevel (fileName, false);
                if (hasBanner)
                {
                    GoogleMobileAd.DestroyBanner(banner.id);
                }
                UnityEngine.SceneManagement.SceneManager.LoadScene(gameSceneName);
		}
	}

	//Editor main menu save button event
	public void SaveLevelButtonEvent (bool playAfterSave)
	{
		HideObjectsCategory (currentCategoryID);
		if (!isRequiredObjectsAdded()) return;
	
		// playAfterSave decides whether a successful save leaves for the game scene; a pending
		// exit from ShowExitMenu leaves for the menu instead.
		preparePlay = playAfterSave;
		string fileName = PlayerPrefs.GetString ("level_name", string.Empty);
		if (fileName.Length == 0)
		{
			savePanel.Show ();
                isUIOpened = true;
		} else
		{
			SaveLevel (fileName, false);
			if (preparePlay)
			{
                    if (hasBanner)
                    {
                        GoogleMobileAd.DestroyBanner(banner.id);
                    }
                    UnityEngine.SceneManagement.SceneManager.LoadScene(gameSceneName);
			} else if (prepareExit) {
                    if (hasBanner)
                    {
                        GoogleMobileAd.DestroyBanner(banner.id);
                    }
                    UnityEngine.SceneManagement.SceneManager.LoadScene(menuSceneName);
			}
		}
	}

	bool preparePlay;
	bool prepareExit;

	string getGoodFileName(string fileName)
	{
		char[] invalidChars = Path.GetInvalidFileNameChars();
		// Removes each character the platform forbids in file names; '/' is always among them, so
		// "a/b" becomes "ab".
		return new string(fileName.Where(x => !invalidChars.Contains(x)).ToArray());
	}

	//Save menu submit button event
	public void ConfirmLevelNameButtonEvent ()
	{
		string fileName = levelSaveInput.text;
		fileName = getGoodFileName (fileName);
		// Rejects names that are empty after filtering, and does not overwrite an existing level
		// file.
		if (fileName.Length == 0) {
			ShowNotification (I2.Loc.LocalizationManager.GetTranslation ("LEVEL_NAME_EMPTY"));
		} else if (File.Exists (levelsDirectory + fileName+".txt")) {
			ShowNotification (I2.Loc.LocalizationManager.GetTranslation ("LEVEL_NAME_EXISTS"));
		} else {
			SaveLevel (fileName, false);
			if (preparePlay) 
			{
				PlayerPrefs.SetString ("level_name", fileName);
                    if (hasBanner)
                    {
                        GoogleMobileAd.DestroyBanner(banner.id);
                    }

                    UnityEngine.SceneManagement.SceneManager.LoadScene (gameSceneName);
			} else if (prepareExit)
			{
				// Clearing the name means the editor opened next starts a new level instead of
				// reloading this one.
				PlayerPrefs.SetString ("level_name", string.Empty);
                    if (hasBanner)
                    {
                        GoogleMobileAd.DestroyBanner(banner.id);
                    }
                    UnityEngine.SceneManagement.SceneManager.LoadScene(menuSceneName);
			} else {
				// Plain save: close the dialog and keep editing.
				HideSavePanelButtonEvent ();
			}
		}
	}

	public void HideSavePanelButtonEvent ()
	{
		// Cancelling the name dialog drops a pending play, but a pending exit still leaves for the
		// menu without saving.
		savePanel.Hide ();
		preparePlay = false;
            isUIOpened = false;
            if (prepareExit)
		{
                if (hasBanner)
                {
                    GoogleMobileAd.DestroyBanner(banner.id);
                }
                UnityEngine.SceneManagement.SceneManager.LoadScene(menuSceneName);
		}
	}

	public void ShowExitMenu()
	{
		HideObjectsCategory (currentCategoryID);
		exitPanel.Show ();
		// Marks the exit as pending, so the save flow that follows returns to the menu.
		prepareExit = true;
        isUIOpened = true;
    }

	public void HideExitMenu()
	{
		exitPanel.Hide ();
		prepareExit = false;
        isUIOpened = false;
    }

	public void ConfirmExit()
	{
		// Unnamed levels go through the name dialog with prepareExit set; named ones are saved and
		// the menu loads.
		if (!isRequiredObjectsAdded()) return;

		string fileName = PlayerPrefs.GetString ("level_name", string.Empty);
		if (fileName.Length == 0)
		{
			exitPanel.Hide ();
			savePanel.Show ();
			prepareExit = true;
		} else
		{
			SaveLevel (fileName, false);
                if (hasBanner)
                {
                    GoogleMobileAd.DestroyBanner(banner.id);
                }
                UnityEngine.SceneManagement.SceneManager.LoadScene(menuSceneName);
		}
	}

	bool isRequiredObjectsAdded()
	{
		// Stops at the first required tag with no object in the scene and names that tag in the
		// notification; an empty requiredTags list always passes.
		bool hasSomethingWrong = false;
		for (int i = 0; i < requiredTags.Count; i++)
		{
			if (GameObject.FindGameObjectsWithTag (requiredTags [i]).Length == 0)
			{
				string cantSaveText = I2.Loc.LocalizationManager.GetTranslation ("CANT_SAVE_LEVEL");
				string requiredObjText = I2.Loc.LocalizationManager.GetTranslation ("OBJ_NOT_FOUND");
				ShowNotification (cantSaveText + ". " + requiredTags [i] + " " + requiredObjText);
				hasSomethingWrong = true;
				break;
            }
		}
		return !hasSomethingWrong;
	}

	ObjectIDs FindObjectInContainer(GameObject go)
	{
		// Searches categories, themes and prefabs by reference identity and returns the first
		// match as category, prefab and theme indexes, or null when the prefab is not in the
		// container.
		for (int i = 0; i < container.objectCategories.Count; i++)
		{
			for (int j = 0; j < container.objectCategories [i].themes.Count; j++)
			{
				for (int k = 0; k < container.objectCategories [i].themes [j].prefabs.Count; k++)
				{
					if (ReferenceEquals (go, container.objectCategories [i].themes [j].prefabs [k]))
					{
                            Debug.Log("okay");
						return new ObjectIDs (i, k, j);
					}
				}
			}
		}
		return null;
	}
}
