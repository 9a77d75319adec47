using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is in charge of the behaviour of the drop-down menu containing lake options and the slider for the selectable fish species.
/// </summary>
public class OptionsMenu : MonoBehaviour {
    [Header("References")]
    [SerializeField] private TMP_Dropdown _lakeDropdown;
    [SerializeField] private Slider _speciesSlider;
    [SerializeField] private TextMeshProUGUI _speciesIndexDisplayer;

    private static float _lakeValueOnLoad = 0;
    private static float _speciesValueOnLoad = 1;
    private string[] _lakeNames;

    /// <summary>
    /// Array of all names of all lakes defined.
    /// </summary>
    public string[] LakeNames {
        get => _lakeNames;
        set {
            _lakeNames = value;
            UpdateLakeDropdown();
        }
    }
    /// <summary>
    /// Gets the currently set lake dropdown value.
    /// </summary>
    public float LakeDropdownValue => _lakeDropdown.value;
    /// <summary>
    /// Gets the currently set species slider value.
    /// </summary>
    public float SpeciesSliderValue => _speciesSlider.value;

    private void Awake() {
        // Set dropdown options.
        _lakeDropdown.value = (int) _lakeValueOnLoad;
        _speciesSlider.value = _speciesValueOnLoad;
    }

    private void Update() {
        UpdateSliderDisplays();
    }

    private void OnDestroy() {
        // Store dropdown values.
        _lakeValueOnLoad = _lakeDropdown.value;
        _speciesValueOnLoad = _speciesSlider.value;
    }

    // Update the Lake Dropdown Menu, to display Lakes.
    private void UpdateLakeDropdown() {
        _lakeDropdown.ClearOptions();

        var newOptions = new List<string>(_lakeNames);
        _lakeDropdown.AddOptions(newOptions);
    }

    // Update the slider containing the selectable fish species.
    public void UpdateSpeciesSlider(float newMaxValue) {
        _speciesSlider.maxValue = newMaxValue;
    }
    
    // Updates the text that displays the currently selected slider value.
    private void UpdateSliderDisplays() {
        _speciesIndexDisplayer.text = _speciesSlider.value.ToString();
    }
}
