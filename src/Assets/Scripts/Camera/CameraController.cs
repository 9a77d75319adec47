using UnityEngine;

public class CameraController : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private float _sensitivity = 150f;
    [SerializeField]
    private Transform _cameraBody;

    private float _xRotation;

    private bool _moveCameraView = true;
    #endregion
    #region Properties
    public bool MoveCameraView
    {
        set
        {
            _moveCameraView = value;
        }
    }
    #endregion
    #region Functions/Methods
    /// <summary>
    /// Applies constrain to the mouse pointer.
    /// </summary>
    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Moves the camera view according to the movements of the mouse, given that they are allowed to move it.
    /// </summary>
    private void Update()
    {
        if (_moveCameraView)
        {
            UpdateCameraView();
        }
    }

    /// <summary>
    /// Updates the camera view based on the mouse movements.
    /// </summary>
    private void UpdateCameraView()
    {
        var my = Input.GetAxis("Mouse X") * _sensitivity * Time.deltaTime;
        var mx = Input.GetAxis("Mouse Y") * _sensitivity * Time.deltaTime;

        _xRotation -= mx;
        _xRotation = Mathf.Clamp(_xRotation, -90f, 90f);

        transform.localRotation = Quaternion.Euler(_xRotation, 0f, 0f);

        _cameraBody.Rotate(Vector3.up * my);
    }
    #endregion
}
