using UnityEngine;

/// <summary>
/// Editor camera with pinch zoom, one-finger pan in View mode and joystick pan, all clamped to the
/// grid.
/// </summary>
[RequireComponent(typeof(Camera))]
public class LevelEditorCamera : MonoBehaviour
{
    //Camera component
    private Camera mCamera;

    //Mouse position for panning
    private Vector3 mouseOrigin;

    //Speed of camera zooming with mouse wheel
    [Tooltip("Speed of camera zoom with mouse wheel")]
    public float zoomSpeed = 5.0f;
    //Speed of camera zooming with touch screen
    [Tooltip("Speed of camera zoom with touch screen")]
    public float touchZoomSpeed = 1.0f;
    //Value for camera zoom smoothing
    [Tooltip("Value for zoom smoothing")]
    public float zoomSmoothValue = 25f;

    //Speed of camera pan movement
    [Tooltip("Speed of camera drag with mouse hold")]
    public float panningSpeed = 5f;
    //Speed of camera pan movement on mobile
    [Tooltip("Speed of camera drag with touch move")]
    public float touchPanningSpeed = 1f;

    //Minimum value of camera's orthographic size
    [Tooltip("Minimum value of camera's orthographic size")]
    public float minCameraSize = 5f;
    //Maximum value of camera's orthographic size
    [Tooltip("Maximum value of camera's orthographic size")]
    public float maxCameraSize = 15f;

    //Value for storing target orthographic camera size
    private float targetCameraSize;
    //Object with camera bounds
    private Bounds cameraBounds;

    //Onscreen joystick for panning
    [Tooltip("Onscreen joystick for panning")]
    public Joystick mobileJoystick;
    //Use onscreen joystick for panning on mobile devices?
    [Tooltip("Use onscreen joystick for panning on mobile devices?")]
    public bool useJoystickForMobile = true;
    //Speed of camera pan movement with joystick
    [Tooltip("Speed of camera drag with joystick")]
    public float joystickPanningSpeed = 1f;

    //Reference to LevelEditor script
    public LevelEditor levelEditor;

    //Object with camera bounds
    private class Bounds
    {
        /// <summary>
        /// Allowed range of the camera centre, not the grid edges.
        /// </summary>
        public float left;
        public float right;
        public float upper;
        public float bottom;
    }

    private void Start()
    {
        mCamera = GetComponent<Camera>();
        // Starting from the current size keeps the first zoom frame from jumping.
        targetCameraSize = mCamera.orthographicSize;

        if (mobileJoystick)
            mobileJoystick.gameObject.SetActive(useJoystickForMobile);
    }

    private void Update()
    {
        CameraZoom();
        CameraDrag();
    }

    //Camera zoom control (currently with touch screens only)
    private void CameraZoom()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Fingers moving apart make this negative, which shrinks the size and zooms in.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // The target restarts from the current size every pinch frame. With smoothing 25 at 60
            // fps, Lerp covers about 42% of each step.
            targetCameraSize = mCamera.orthographicSize;
            targetCameraSize += deltaMagnitudeDiff * touchZoomSpeed;
            targetCameraSize = Mathf.Clamp(targetCameraSize, minCameraSize, maxCameraSize);

            mCamera.orthographicSize = Mathf.Lerp(mCamera.orthographicSize, targetCameraSize,
                                                        Time.deltaTime * zoomSmoothValue);

            // Bounds depend on the view size, so they are rebuilt after every zoom. clampPosition
            // reads cameraBounds, so this must have run before any pan.
            SetCameraBounds(levelEditor.grid);
        }
    }

    //Camera drag control
    private void CameraDrag()
    {
        if (levelEditor.currentMode == LevelEditor.EditorMode.View)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                    // Negated so the content follows the finger. The pixel delta times
                    // touchPanningSpeed is applied directly as world units.
                    var move = touchDeltaPosition * -1 * touchPanningSpeed;
                    transform.position = clampPosition(transform.position + (Vector3)move);
                    // A touch pan skips the joystick pan for this frame.
                    return;
                }
            }
        }
        if (useJoystickForMobile && mobileJoystick)
        {
            // Moves up to joystickPanningSpeed world units per frame, without a deltaTime factor.
            transform.position = clampPosition(transform.position + (Vector3)mobileJoystick.offset * joystickPanningSpeed);
        }
    }

    //Updates camera bounds on zoom
    public void SetCameraBounds(Renderer levelGrid)
    {
        cameraBounds = new Bounds();
        // For example, a grid from x 0 to 200 with a 16-wide view gives left 8 and right 192.
        cameraBounds.left = levelGrid.bounds.min.x + getWidth() / 2;
        cameraBounds.right = levelGrid.bounds.max.x - getWidth() / 2;
        cameraBounds.upper = levelGrid.bounds.max.y - getHeight() / 2;
        cameraBounds.bottom = levelGrid.bounds.min.y + getHeight() / 2;
    }

    private Vector3 clampPosition(Vector3 position)
    {
        // A view larger than the grid keeps its left and bottom edges at the grid's.
        position.x = Mathf.Clamp(position.x, cameraBounds.left, Mathf.Max(cameraBounds.left, cameraBounds.right));
        position.y = Mathf.Clamp(position.y, cameraBounds.bottom, Mathf.Max(cameraBounds.bottom, cameraBounds.upper));
        return position;
    }

    public float getWidth()
    {
        // Width follows the screen aspect. For example, size 5 on 1920x1080 gives about 17.78.
        return mCamera.orthographicSize * 2.0f * Screen.width / Screen.height;
    }

    public float getHeight()
    {
        return mCamera.orthographicSize * 2.0f;
    }
}
