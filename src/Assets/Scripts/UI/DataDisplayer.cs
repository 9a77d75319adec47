using System;
using TMPro;
using UnityEngine;

public class DataDisplayer : MonoBehaviour
{
    private bool _isSetup;

    #region Variables
    [Header("Data Displays")]
    [SerializeField]
    private TextMeshProUGUI _lakeNameDisplay;
    [SerializeField]
    private TextMeshProUGUI _speciesIndexDisplay;
    [SerializeField]
    private TextMeshProUGUI _turbidityDisplay;
    [SerializeField]
    private TextMeshProUGUI _irradianceDisplay;
    [SerializeField]
    private TextMeshProUGUI _dayDisplay;
    [SerializeField]
    private TextMeshProUGUI _temperatureDisplay;
    [SerializeField]
    private TextMeshProUGUI _plantCountDisplay;
    [Space(5)]
    [Header("Data")]
    [SerializeField]
    private PlantGenerator _plantGenerator;
    #endregion
    #region Properties
    public bool IsSetup
    {
        get
        {
            return _isSetup;
        }
    }
    #endregion
    #region Functions/Methods
    /// <summary>
    /// Initializes the displays.
    /// </summary>
    private void Start()
    {
        try
        {
            SetTurbidityDisplay();
            SetLakeDisplay();
            SetSpeciesDisplay();
        }
        catch (NullReferenceException)
        {
            // Data not set up yet
        }
        finally
        {
            _isSetup = true;
        }
    }

    /// <summary>
    /// Sets the lake display.
    /// </summary>
    private void SetLakeDisplay()
    {
        _lakeNameDisplay.text = CharismaManager.LakeName;
    }

    /// <summary>
    /// Sets the species display.
    /// </summary>
    private void SetSpeciesDisplay()
    {
        _speciesIndexDisplay.text = "Species: " + CharismaManager.Species;
    }

    /// <summary>
    /// Sets the turbidity display.
    /// </summary>
    private void SetTurbidityDisplay()
    {
        _turbidityDisplay.text = "Turbidity: " +
            Math.Round(CharismaManager.WaterLightAttenuation, 2) + " m<sup>-1</sup>";
    }

    /// <summary>
    /// Updates the displays that contain day-dependent values.
    /// </summary>
    /// <param name="day">The day whose value should be used to update.</param>
    public void UpdateDailyChangingValues(int day)
    {
        UpdateDayDisplay(day);
        UpdateTemperatureDisplay(day);
        UpdateIrradianceDisplay(day);
        UpdatePlantCountDisplay();
    }

    /// <summary>
    /// Updates the current day display.
    /// </summary>
    /// <param name="day">The day whose value should be used to dispaly.</param>
    private void UpdateDayDisplay(int day)
    {
        _dayDisplay.text = "Day: " + (day + 1);
    }

    /// <summary>
    /// Updates the current temperature display.
    /// </summary>
    /// <param name="day">The day whose value should be used to dispaly.</param>
    private void UpdateTemperatureDisplay(int day)
    {
        _temperatureDisplay.text = "Temp: " + Math.Round(CharismaManager.WaterTemperature[day], 2) + "°C";
    }

    /// <summary>
    /// Updates the current irradiance display.
    /// </summary>
    /// <param name="day">The day whose value should be used to dispaly.</param>
    private void UpdateIrradianceDisplay(int day)
    {
        _irradianceDisplay.text = "Irradiance: " +
            Math.Round(CharismaManager.WaterSurfaceIrradiance[day], 2) + " µE m<sup>-2</sup>s<sup>-1</sup>";
    }

    /// <summary>
    /// Updates the plant count display.
    /// </summary>
    private void UpdatePlantCountDisplay()
    {
        _plantCountDisplay.text = "Plant Count: " + _plantGenerator.TotalPlantCount;
    }
    #endregion
}
