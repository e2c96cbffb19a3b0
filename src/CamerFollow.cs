using UnityEngine;

/// <summary>
/// Follows a target in 2D and keeps the orthographic view inside the level bounds given to
/// SetBounds.
/// </summary>
public class CamerFollow : MonoBehaviour {
    [HideInInspector]
    public Transform target;
    public float lerpSpeed = 5f;
    public Vector3 centerOffset = Vector3.zero;

    float leftBound;
    float rightBound;
    float topBound;
    float bottomBound;
    float cameraHalfWidth;
    float cameraHalfHeight;

    void Awake()
    {
        // Half width comes from the screen aspect. For example, 1920x1080 with orthographicSize 5
        // gives a half height of 5 and a half width of about 8.89. Both are set once in Awake, so
        // a later resize or size change is not reflected.
        float cameraRatio = (float)Screen.width / Screen.height;
        /// initializing half dimensions of the camera
        cameraHalfHeight = GetComponent<Camera>().orthographicSize;
        cameraHalfWidth = cameraRatio * cameraHalfHeight;
    }

    void Update()
    {
        // The Unity null check also treats a destroyed target as missing.
        if(!target)
            return;
        
        Vector3 dest = target.position;
        dest.z = transform.position.z;
        dest -= centerOffset;
        /// clamping the values so that the camera view does not go outside of the 2D level bounds
        dest.x = Mathf.Clamp(dest.x, leftBound + cameraHalfWidth, rightBound - cameraHalfWidth );
        dest.y = Mathf.Clamp(dest.y, bottomBound + cameraHalfHeight, topBound - cameraHalfHeight);
        /// moving the camera with Lerp to player position
        transform.position = Vector3.Lerp(transform.position, dest, lerpSpeed * Time.deltaTime);
    }

    public void SetTarget(Transform _target)
    {
        target = _target;
        if (!target)
            return;
        
        /// reseting the camera position to player position
        Vector3 dest = target.position;
        dest.z = transform.position.z;
        dest -= centerOffset;
        /// clamping the values so that the camera does not go outside of the 2D level bounds
        dest.x = Mathf.Clamp(dest.x, leftBound + cameraHalfWidth, rightBound - cameraHalfWidth);
        dest.y = Mathf.Clamp(dest.y, bottomBound + cameraHalfHeight, topBound - cameraHalfHeight);
        
        // Snaps instead of lerping, so a new target is in view at once.
        transform.position = dest;
    }

    public void SetBounds(Bounds levelBounds)
    {
        leftBound = levelBounds.min.x;
        rightBound = levelBounds.max.x;
        topBound = levelBounds.max.y;
        bottomBound = levelBounds.min.y;

        Vector3 pos = transform.position;
        // Parks the view at the level's bottom-left corner.
        pos.x = leftBound + cameraHalfWidth;
        pos.y = bottomBound + cameraHalfHeight;
        transform.position = pos;
    }

    /// for debug
    bool inLeftBound(float value)
    {
        if (leftBound <= value - cameraHalfWidth)
            return true;

        return false;
    }

    /// for debug
    bool inRightBound(float value)
    {
        if (value + cameraHalfWidth <= rightBound)
            return true;

        return false;
    }

    /// for debug
    bool inBottomBound(float value)
    {
        if (bottomBound <= value - cameraHalfHeight)
            return true;

        return false;
    }

    /// for debug
    bool inTopBound(float value)
    {
        if (value + cameraHalfHeight <= topBound)
            return true;

        return false;
    }
}
