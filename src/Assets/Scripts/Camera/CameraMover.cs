/*
 * Moves a CharacterController every frame from keyboard input. V toggles a speed multiplier, and C
 * toggles whether forward and back input follows the camera's forward vector instead of this
 * object's. Vertical input comes from GetAxisPerpendicular. The summed vector is scaled by speed
 * and Time.deltaTime, so the distance covered does not depend on frame rate.
 */
using UnityEngine;

public class CameraMover : MonoBehaviour
{
    #region Variables
    [Space(5)]
    [Header("Settings")]
    [SerializeField]
    private CharacterController _controller;
    [SerializeField]
    private float _speed = 12f;
    [SerializeField]
    private float _speedMultiplier = 2.5f;
    [SerializeField]
    private Transform _camera;

    private bool _moveInCameraDirection;

    private bool _moveFaster;


    #endregion
    #region Functions/Methods
    /// <summary>
    /// Detects master movement inputs.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            _moveFaster = !_moveFaster;
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            _moveInCameraDirection = !_moveInCameraDirection;
        }

        var xAxis = Input.GetAxis("Horizontal");
        var yAxis = GetAxisPerpendicular();
        var zAxis = Input.GetAxis("Vertical");

        Vector3 movement;

        if (_moveInCameraDirection)
        {
            // Only the forward component follows the camera, so looking upward while pressing
            // forward also climbs. Sideways and vertical motion stay on this object's own axes.
            movement = transform.right * xAxis + transform.up * yAxis + _camera.forward * zAxis;
        }
        else
        {
            movement = transform.right * xAxis + transform.up * yAxis + transform.forward * zAxis;
        }

        var speed = _speed;
        if (_moveFaster)
        {
            speed *= _speedMultiplier;
        }

        // With the defaults, the fast speed is 12 × 2.5 = 30 units per second per full axis. The
        // vector is not normalized, so holding several axes at once moves faster than that.
        _controller.Move(speed * Time.deltaTime * movement);
    }

    /// <summary>
    /// Returns the value of the movement upwards or downwards in the Y-axis.
    /// </summary>
    /// <returns>A float that represents the Y-value of the involved Vector3.</returns>
    private float GetAxisPerpendicular()
    {
        // Holding both keys cancels to zero rather than letting whichever check comes first win.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Space))
        {
            return 0f;
        }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            return -1f;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            return 1f;
        }

        return 0f;
    }
    #endregion
}
