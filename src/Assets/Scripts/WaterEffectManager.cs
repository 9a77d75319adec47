/*
 * Shows or hides a water effect plane and a turbidity sphere together. Entering a trigger turns
 * them on, leaving it turns them off, and pressing B flips them.
 */
using UnityEngine;

public class WaterEffectManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _waterEffectPlane;
    [SerializeField]
    private GameObject _waterTurbiditySphere;
    [SerializeField]
    private WaterManager _waterVolume;

    private bool _isWaterEffectActive;
    public bool IsWaterEffectActive
    {
        get
        {
            return _isWaterEffectActive;
        }

        set
        {
            _isWaterEffectActive = value;
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            SetWaterEffectActive(!_isWaterEffectActive);
        }
    }
    private void OnTriggerEnter()
    {
        SetWaterEffectActive(true);
    }

    private void OnTriggerExit()
    {
        SetWaterEffectActive(false);
    }

    /// <summary>
    /// All three routes go through this method, so both objects and the flag change together.
    /// </summary>
    private void SetWaterEffectActive(bool state)
    {
        _waterEffectPlane.SetActive(state);
        _waterTurbiditySphere.SetActive(state);
        _isWaterEffectActive = state;
    }
}
