/*
 * Orbit-style camera driven by the mouse: right drag orbits the target, middle drag pans, and the
 * wheel zooms along the view direction within a distance range. Public methods, meant for UI
 * buttons, jump to six fixed views around the target. Other methods flip object visibility, switch
 * culling layers and set the background color. All movement reads target, so it must be assigned.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    [Header("Move Settings")]

    public float rotationSpeed = 100f;
    public float panSpeed = 10f;
    public float zoomSpeed = 10f;
    public float zoomMin = 2f;
    public float zoomMax = 50f;

    /// <summary>
    /// Offset from the target used by every preset view method.
    /// </summary>
    public float cameraDistance = 10f;

    public Camera mainCamera;

    public Transform target;

    [Header("Toggle Objects")]

    public GameObject[] uiGameObjects; 
    public GameObject roomGameObject;
    public GameObject colorPickerGameObject;
    public GameObject howToGameObject;
    public GameObject[] wireframeGameObjects; 

    [Header("Layer Settings")]

    public LayerMask layerGroupMale;
    public LayerMask layerGroupFemale;

    private float activeDepth = 1f;
    private float inactiveDepth = -1f;

    private bool isMainCameraOn = true;

    private Vector3 lastMousePosition;

    private void Update()
    {
        HandleMouseInput();
    }

    private void HandleMouseInput()
    {
        // Rotation with right-click drag
        if (Input.GetMouseButton(1))
        {
            // Axis values are scaled by rotationSpeed and the frame time and then used as degrees
            // of rotation.
            float deltaX = Input.GetAxis("Mouse X") * rotationSpeed * Time.deltaTime;
            float deltaY = Input.GetAxis("Mouse Y") * rotationSpeed * Time.deltaTime;

            // Rotate around the object
            transform.RotateAround(target.position, Vector3.up, deltaX);
            // Read after the yaw step, so the pitch axis is the camera's new right vector;
            // swapping the two steps would tilt around a stale axis.
            Vector3 right = transform.right;
            transform.RotateAround(target.position, right, -deltaY);
        }

        // Pan with middle-click drag
        if (Input.GetMouseButton(2))
        {
            // lastMousePosition is updated at the end of every frame, pressed or not, so this is
            // the movement since the previous frame and the first drag frame does not jump.
            Vector3 mouseDelta = Input.mousePosition - lastMousePosition;
            // Negated so the view is dragged with the cursor; the move is applied in the camera's
            // own axes.
            Vector3 move = new Vector3(-mouseDelta.x, -mouseDelta.y, 0) * panSpeed * Time.deltaTime;
            transform.Translate(move, Space.Self);
        }

        // Zoom with scroll wheel
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            // Moves along the view direction; with zoomSpeed 10, a scroll of 0.1 moves 1 unit. The move
            // is clamped so the distance to target stays between zoomMin and zoomMax.
            float distance = Vector3.Distance(transform.position, target.position);
            float zoom = Mathf.Clamp(scroll * zoomSpeed, distance - zoomMax, distance - zoomMin);
            // With distance 5, zoomMin 2 and zoomMax 50 the allowed move is -45..3, so a scroll of
            // 0.5 (5 units) is cut to 3, leaving the camera 2 from the target; this matches the
            // real distance only while the camera faces the target.
            transform.position += transform.forward * zoom;
        }

        lastMousePosition = Input.mousePosition;
    }

    public void MoveCameraFront()
    {
        MoveCameraToPosition(target.position + target.forward * -cameraDistance, target.position);
    }

    public void MoveCameraBack()
    {
        MoveCameraToPosition(target.position + target.forward * cameraDistance, target.position);
    }

    public void MoveCameraRight()
    {
        MoveCameraToPosition(target.position + target.right * -cameraDistance, target.position);
    }

    public void MoveCameraLeft()
    {
        MoveCameraToPosition(target.position + target.right * cameraDistance, target.position);
    }

    public void MoveCameraUp()
    {
        MoveCameraToPosition(target.position + Vector3.up * cameraDistance, target.position);
    }

    public void MoveCameraDown()
    {
        MoveCameraToPosition(target.position + Vector3.down * cameraDistance, target.position);
    }

    /// <summary>
    /// Shared by the six presets: set the position first, then LookAt so the camera faces the
    /// target; Up and Down use world axes, the others the target's own axes.
    /// </summary>
    private void MoveCameraToPosition(Vector3 position, Vector3 lookAt)
    {
        transform.position = position;
        transform.LookAt(lookAt);
    }

    public void ToggleWireframe()
    {
        // Each object flips its own flag, so objects that start in different states stay out of
        // step.
        foreach (GameObject go in wireframeGameObjects)
        {
            go.SetActive(!go.activeSelf);
        }
    }
    public void ToggleShowMale()
    {
        ToggleLayer(layerGroupMale);
    }

    public void ToggleShowFemale()
    {
        ToggleLayer(layerGroupFemale);
    }

    /// <summary>
    /// XOR flips only the bits set in the mask: cullingMask 0b0111 with layer 0b0100 gives 0b0011,
    /// and a second call restores it; a layer in both groups is flipped by either toggle.
    /// </summary>
    public void ToggleLayer(LayerMask layer)
    {
        // 描画されるレイヤーのマスクを切り替える
        mainCamera.cullingMask = mainCamera.cullingMask ^ layer; 
    }

    public void OnChangeColor(Color color)
    {
        this.mainCamera.backgroundColor = color;
    }

    public void ToggleRoom()
    {
        roomGameObject.SetActive(!roomGameObject.activeSelf);
    }

    /// <summary>
    /// Like ToggleWireframe, each UI object is flipped individually rather than all set to one
    /// state.
    /// </summary>
    public void ToggleUI()
    {
        foreach (GameObject go in uiGameObjects)
        {
            go.SetActive(!go.activeSelf);
        }
    }

    public void ToggleColorPicker()
    {
        colorPickerGameObject.SetActive(!colorPickerGameObject.activeSelf);
    }

    public void ToggleHowTo()
    {
        howToGameObject.SetActive(!howToGameObject.activeSelf);
    }
}
