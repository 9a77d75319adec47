using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script manages the appearance of the water with the help of shaders.<br/>
/// It is also in charge of calling functions to update the appearance of the water volumes and effects when a new day is calculated.
/// </summary>
public class WaterManager : MonoBehaviour {
    [Header("Color Range")]
    [SerializeField, Range(0f, 255f)]
    private float _mainColorAlpha = 80;
    [SerializeField, Range(0f, 255f)]
    private float _depthColorAlpha = 128;
    [Space(5f)]
    [SerializeField, Range(0f, 255f)]
    private float _waterEffectColorAlpha = 80;

    /// <summary>
    /// Holds the first instance created; later ones remove themselves in Awake.
    /// </summary>
    private static WaterManager _instance;
    public static WaterManager Instance => _instance;

    // To check whether the feature is active or not.
    private bool _isSetup;
    public bool IsSetup => _isSetup;

    [Header("Assets")]
    [SerializeField] private GameObject _waterVolume;
    // Water material with which the water colors are updated.
    [SerializeField] private Material _waterMaterial;
    [SerializeField] private WaterEffectManager _waterEffectManager;
    [SerializeField] private GameObject _waterEffect;
    [SerializeField] private Image _waterEffectImage;
    [SerializeField] private Material _waterEffectMaterial;
    // Water materials with which the water turbidity is updated.
    [SerializeField] private Material _waterTurbidityMaterial;
    [SerializeField] private Material _waterSurfaceTurbidityMaterial;

    /// <summary>
    /// The ID of the main color property of the water shader.
    /// </summary>
    private int _waterMainColorID;
    /// <summary>
    /// The ID of the depth color property of the water shader.
    /// </summary>
    private int _waterDepthColorID;
    /// <summary>
    /// The ID of the main color property of the water turbidity shader.
    /// </summary>
    private int _waterTurbidityMainColorID;
    /// <summary>
    /// The ID of the depth color property of the water turbidity shader.
    /// </summary>
    private int _waterTurbidityDepthColorID;
    /// <summary>
    /// The ID of the main color property of the water surface turbidity shader.
    /// </summary>
    private int _waterSurfaceTurbidityMainColorID;
    /// <summary>
    /// The ID of the depth color property of the water surface turbidity shader.
    /// </summary>
    private int _waterSurfaceTurbidityDepthColorID;

    /// <summary>
    /// The ID of the depth color multiplier float value of the water turbidity shader.
    /// </summary>
    private int _depthColorMultiplierID;
    /// <summary>
    /// The ID of the fog density exponent float value of the water turbidity shader.
    /// </summary>
    private int _fogDensityExponentID;

    // Range of water temperatures.
    private const float WARMTEMPERATURE = 30f;
    private const float COLDTEMPERATURE = 0f;

    /// <summary>
    /// The water's main color when the temperature is warm.
    /// </summary>
    [SerializeField] private Color _warmMainColor;
    /// <summary>
    /// The water's main color when the temperature is cold.
    /// </summary>
    [SerializeField] private Color _coldMainColor;
    /// <summary>
    /// The water's depth color when the temperature is warm.
    /// </summary>
    [SerializeField] private Color _warmDepthColor;
    /// <summary>
    /// The water's depth color when the temperature is cold.
    /// </summary>
    [SerializeField] private Color _coldDepthColor;

    /// <summary>
    /// The water's effect color when the temperature is warm.
    /// </summary>
    [SerializeField] private Color _warmEffectColor;
    /// <summary>
    /// The water's effect color when the temperature is cold.
    /// </summary>
    [SerializeField] private Color _coldEffectColor;

    /// <summary>
    /// The base value of the water turbidity shader's depth color multiplier property.
    /// </summary>
    private float _baseDepthColorMultiplierValue;
    /// <summary>
    /// The base value of the water turbidity shader's fog density exponent property.
    /// </summary>
    private float _baseFogDensityExponentValue;
    /// <summary>
    /// The base main color of the water shader.
    /// </summary>
    [SerializeField] private Color _baseWaterMainColor;
    /// <summary>
    /// The base depth color of the water shader.
    /// </summary>
    [SerializeField] private Color _baseWaterDepthColor;
    /// <summary>
    /// The base color of the water effect.
    /// </summary>
    [SerializeField] private Color _baseWaterEffectColor;

    /// <summary>
    /// Array containing the water temperatures for all days.
    /// </summary>
    private double[] _waterTemperature;
    
    private void Awake() {
        // Check whether there already is an existing instance.
        if (_instance == null) {
            _instance = this;
        } else {
            // Only this component is removed; the GameObject and its other components stay.
            Destroy(this);
        }
    }

    private void Start() {
        // Get the water temperatures for all days.
        _waterTemperature = CharismaManager.WaterTemperature;

        // Get the IDs of the shaders' properties.
        _depthColorMultiplierID = Shader.PropertyToID("depthColorMultiplier");
        _fogDensityExponentID = Shader.PropertyToID("fogDensityExponent");
        _waterMainColorID = Shader.PropertyToID("mainColor");
        _waterDepthColorID = Shader.PropertyToID("depthColor");
        // The shaders share the property names, so these IDs equal the ones of the water material.
        _waterTurbidityMainColorID = Shader.PropertyToID("mainColor");
        _waterTurbidityDepthColorID = Shader.PropertyToID("depthColor");
        _waterSurfaceTurbidityMainColorID = Shader.PropertyToID("mainColor");
        _waterSurfaceTurbidityDepthColorID = Shader.PropertyToID("depthColor");

        // Store the initial values of the materials.
        _baseDepthColorMultiplierValue = _waterSurfaceTurbidityMaterial.GetFloat(_depthColorMultiplierID);
        _baseFogDensityExponentValue = _waterSurfaceTurbidityMaterial.GetFloat(_fogDensityExponentID);
        // Base colors come only from the water material and are written back to all three
        // materials on reset.
        _baseWaterMainColor = _waterMaterial.GetColor(_waterMainColorID);
        _baseWaterDepthColor = _waterMaterial.GetColor(_waterDepthColorID);
        _baseWaterEffectColor = _waterEffectImage.color;

        // Initialize the colors before any day is calculated.
        var topColor = DetermineWaterMainColor(0);
        var depthColor = DetermineWaterDepthColor(0);

        _waterMaterial.SetColor(_waterMainColorID, topColor);
        _waterMaterial.SetColor(_waterDepthColorID, depthColor);

        _waterTurbidityMaterial.SetColor(_waterTurbidityMainColorID, topColor);
        _waterTurbidityMaterial.SetColor(_waterTurbidityDepthColorID, depthColor);

        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityMainColorID, topColor);
        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityDepthColorID, depthColor);

        // Initialize the water turbidity before any day is calculated.
        DetermineWaterTurbidity();

        // Set last, so IsSetup is true only once the colors and turbidity have been applied.
        _isSetup = true;
    }

    /// <summary>
    /// The materials are shared assets, so the colors and turbidity values set at runtime would
    /// otherwise outlive this component.
    /// </summary>
    private void OnDestroy() {
        ResetShaderValues();
    }

    // Reset the values of the materials to the initial values.
    private void ResetShaderValues() {
        _waterSurfaceTurbidityMaterial.SetFloat(_depthColorMultiplierID, _baseDepthColorMultiplierValue);
        _waterSurfaceTurbidityMaterial.SetFloat(_fogDensityExponentID, _baseFogDensityExponentValue);

        _waterTurbidityMaterial.SetFloat(_depthColorMultiplierID, _baseDepthColorMultiplierValue);
        _waterTurbidityMaterial.SetFloat(_fogDensityExponentID, _baseFogDensityExponentValue);

        _waterMaterial.SetColor(_waterMainColorID, _baseWaterMainColor);
        _waterMaterial.SetColor(_waterDepthColorID, _baseWaterDepthColor);

        _waterTurbidityMaterial.SetColor(_waterTurbidityMainColorID, _baseWaterMainColor);
        _waterTurbidityMaterial.SetColor(_waterTurbidityDepthColorID, _baseWaterDepthColor);
        
        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityMainColorID, _baseWaterMainColor);
        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityDepthColorID, _baseWaterDepthColor);

        // The image may already be destroyed during teardown; Unity's overloaded bool check skips
        // the reset of the effect color then.
        if (_waterEffectImage) {
            _waterEffectImage.color = _baseWaterEffectColor;
        }
    }

    /// <summary>
    /// Determines the water color based on the temperature.
    /// </summary>
    /// <param name="coldColor">The color chosen for the lowest temperature.</param>
    /// <param name="warmColor">The color chosen for the higest temperature.</param>
    /// <param name="temperature">The current temperature.</param>
    /// <returns>The water color derived from the temperature.</returns>
    private Color DetermineWaterColor(Color coldColor, Color warmColor, float temperature) {
        // InverseLerp clamps, so temperatures at or below 0 give the cold color, at or above 30
        // the warm color; 15 degrees gives t = 0.5.
        return Util.LerpHsv(coldColor, warmColor, Mathf.InverseLerp(COLDTEMPERATURE, WARMTEMPERATURE, temperature));
    }

    /// <summary>
    /// Determines the water main color based on the temperature.
    /// </summary>
    /// <param name="index">The index that gets used to access the temperature.</param>
    /// <returns>The water main color derived from the temperature.</returns>
    private Color DetermineWaterMainColor(int index) {
        // The index is used directly as a zero-based position in the temperature array and must be
        // within its length.
        var currentWaterTemperature = (float) _waterTemperature[index];
        var color = DetermineWaterColor(_coldMainColor, _warmMainColor, currentWaterTemperature);
        // Alpha is stored on a 0–255 slider and divided by 256, so the default 80 gives 0.3125 and
        // the maximum 255 gives about 0.996.
        color.a = _mainColorAlpha / 256f;
        return color;
    }

    /// <summary>
    /// Determines the water depth color based on the temperature.
    /// </summary>
    /// <param name="index">The index that gets used to access the temperature.</param>
    /// <returns>The water depth color derived from the temperature.</returns>
    private Color DetermineWaterDepthColor(int index) {
        var currentWaterTemperature = (float) _waterTemperature[index];
        var color = DetermineWaterColor(_coldDepthColor, _warmDepthColor, currentWaterTemperature);
        color.a = _depthColorAlpha / 256f;
        return color;
    }

    /// <summary>
    /// Determines the water effect color based on the temperature.
    /// </summary>
    /// <param name="index">The index that gets used to access the temperature.</param>
    /// <returns>The water effect color derived from the temperature.</returns>
    private Color DetermineWaterEffectColor(int index) {
        var currentWaterTemperature = (float) _waterTemperature[index];
        var color = DetermineWaterColor(_coldEffectColor, _warmEffectColor, currentWaterTemperature);
        color.a = _waterEffectColorAlpha / 256f;
        return color;
    }

    /// <summary>
    /// Determines the water turbidity.
    /// </summary>
    private void DetermineWaterTurbidity() {
        double waterLightAttenuation;
        // A NullReferenceException here is treated as the model not being calculated yet, and the
        // turbidity values are left as they were.
        try {
            waterLightAttenuation = CharismaManager.WaterLightAttenuation;
        } catch (System.NullReferenceException) {
            Debug.LogWarning("Model is not calculated yet!");
            return;
        }

        // Determine the new values for the turbidity property.
        var determinedDepthColorMultiplier = Mathf.Lerp(10f, 65f, (float) waterLightAttenuation);
        // Lerp clamps the attenuation to 0..1 and Abs flips the sign, so the exponent falls from 1
        // at attenuation 0 to 0.6 at attenuation 1; 0.5 gives 0.8.
        var determinedFogDensityExponent = Mathf.Abs(Mathf.Lerp(-1f, -0.6f, (float) waterLightAttenuation));

        // Set the new values of the turbidity property.
        _waterSurfaceTurbidityMaterial.SetFloat(_depthColorMultiplierID, determinedDepthColorMultiplier);
        _waterSurfaceTurbidityMaterial.SetFloat(_fogDensityExponentID, determinedFogDensityExponent);

        _waterTurbidityMaterial.SetFloat(_depthColorMultiplierID, determinedDepthColorMultiplier);
        _waterTurbidityMaterial.SetFloat(_fogDensityExponentID, determinedFogDensityExponent);
    }

    /// <summary>
    /// Updates the color of the water effect.
    /// </summary>
    /// <param name="index">The index of the day for which the color gets updated.</param>
    private void UpdateWaterEffect(int index) {
        // Only the image color changes; the effect material is not touched here.
        _waterEffectImage.color = DetermineWaterEffectColor(index);
    }

    /// <summary>
    /// Updates the appearance of the water.
    /// </summary>
    /// <param name="day">The day for which the water gets updated.</param>
    public void UpdateWater(int day) {
        // The day is passed straight through as the array index, with no bounds check.
        var topColor = DetermineWaterMainColor(day);
        var depthColor = DetermineWaterDepthColor(day);

        _waterMaterial.SetColor(_waterMainColorID, topColor);
        _waterMaterial.SetColor(_waterDepthColorID, depthColor);

        _waterTurbidityMaterial.SetColor(_waterTurbidityMainColorID, topColor);
        _waterTurbidityMaterial.SetColor(_waterTurbidityDepthColorID, depthColor);

        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityMainColorID, topColor);
        _waterSurfaceTurbidityMaterial.SetColor(_waterSurfaceTurbidityDepthColorID, depthColor);

        // While the effect is inactive its image keeps the last color it was given.
        if (_waterEffectManager.IsWaterEffectActive) {
            UpdateWaterEffect(day);
        }
    }
}
