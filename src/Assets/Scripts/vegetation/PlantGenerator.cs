using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
public class PlantGenerator : MonoBehaviour
{
    /// <summary>
    /// A second instance removes its own component and _instance keeps the first, but the rest of
    /// Awake still runs.
    /// </summary>
    private static PlantGenerator _instance;
    #region Variables
    private bool _isSetup;

    [Header("Settings")]
    [SerializeField]
    private Color _healthyColor;
    [SerializeField]
    private Color _unhealthyColor;
    [SerializeField]
    private Color _originalPlantMaterialColor;

    [SerializeField, Range(0.25f, 1f)]
    private float randomNoiseMultiplier = 0.5f;

    [Header("Assets")]
    [SerializeField]
    private LayerMask _hitLayerMask;
    [SerializeField]
    private Material _plantMaterial;
    [SerializeField]
    private Material[] _biomassScalingMaterials;
    private int _biomassScalingID;
    [SerializeField]
    private GameObject[] _plantPrefabs;
    [SerializeField]
    private GameObject _lakeAsset;
    [SerializeField]
    private GameObject _waterCornerPosPos;
    [SerializeField]
    private GameObject _waterCornerNegNeg;
    [SerializeField]
    private Vector3[] _plantAssetOffSets;

    [Space(5)]
    [Header("Raycasting")]
    [SerializeField]
    private Vector3 _cornerPosPos;
    [SerializeField]
    private Vector3 _cornerNegNeg;
    [SerializeField]
    private float _waterSurfaceOffSet;
    [SerializeField]
    private GameObject _plantCollection;

    [Space(5)]
    [Header("Plant Collections")]
    [SerializeField, Range(0.1f, 1f)]
    private float _plausibleMinimumPlantCount = 0.1f;
    [SerializeField, Range(4f, 16f)]
    private float _performanceMaximumPlantCount = 9f;

    private List<Plant>[] _plants;
    private List<GameObject>[] _plantsGameObjects;

    [SerializeField]
    private int _totalPlantCount;
    [SerializeField]
    private List<int> _plantsPerDepth = new List<int>();

    [Space(5)]
    private float[] _waterDepths;
    private int _depthsCount;

    #region Model Variables
    [Header("Model")]
    [SerializeField]
    private double[] _depth01;
    [SerializeField]
    private double[] _depth02;
    [SerializeField]
    private double[] _depth03;
    [SerializeField]
    private double[] _depth04;

    /// <summary>
    /// Each depth array holds four blocks of 365 daily values: biomass, count, individual biomass,
    /// then height, which gives 1460 entries.
    /// </summary>
    private const int BIOMASSSTARTINDEX = 0;
    private const int COUNTSTARTINDEX = 365;
    private const int INDBIOMASSSTARTINDEX = 730;
    private const int HEIGHTSTARTINDEX = 1095;

    [SerializeField]
    private int[] _firstUsefulHeightIndices;
    [SerializeField]
    private int[] _firstGrowthIndices;

    [SerializeField]
    private double _individualBiomassMaximum;
    [SerializeField]
    private double _individualBiomassMaximumFactor;

    [SerializeField]
    private double[] _plantCountMinimaAndMaxima;

    #endregion
    #endregion
    #region Properties
    public static PlantGenerator Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool IsSetup
    {
        get
        {
            return _isSetup;
        }
    }

    public int TotalPlantCount
    {
        get
        {
            return _totalPlantCount;
        }
    }

    #endregion
    #region Functions/Methods
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Restored in OnDestroy because the material asset is shared and its color can be changed
        // at runtime.
        _originalPlantMaterialColor = _plantMaterial.color;
    }

    /// <summary>
    /// Initializes the plants.
    /// </summary>
    private void Start()
    {
        _depth01 = CharismaManager.DepthOne;
        _depth02 = CharismaManager.DepthTwo;
        _depth03 = CharismaManager.DepthThree;
        _depth04 = CharismaManager.DepthFour;

        // Band floors below the water surface. Band i lies between this value and the previous
        // one, so index 2 covers -1.5 to -3.
        _waterDepths = new float[] { -0.5f, -1.5f, -3f, -5f };
        _depthsCount = _waterDepths.Length;
        // The minimum count for depth i is stored at 2*i and the maximum at 2*i+1.
        _plantCountMinimaAndMaxima = new double[_depthsCount * 2];

        _plants = new List<Plant>[_depthsCount];
        _plantsGameObjects = new List<GameObject>[_depthsCount];
        _firstUsefulHeightIndices = new int[_depthsCount];
        _firstGrowthIndices = new int[_depthsCount];

        _biomassScalingID = Shader.PropertyToID("biomassScale");

        // Make sure the biomass count is not transferred to another game instance
        foreach (var material in _biomassScalingMaterials)
        {
            material.SetFloat(_biomassScalingID, 0);
        }

        for (var i = 0; i < _plants.Length; i++)
        {
            _plants[i] = new List<Plant>();
        }

        for (var i = 0; i < _plantsGameObjects.Length; i++)
        {
            _plantsGameObjects[i] = new List<GameObject>();
        }

        for (var i = 0; i < _depthsCount; i++)
        {
            _plantsPerDepth.Add(0);
        }

        _cornerPosPos = _waterCornerPosPos.transform.position;
        _cornerNegNeg = _waterCornerNegNeg.transform.position;
        _waterSurfaceOffSet = _cornerPosPos.y;

        // Each prefab's own position is kept as an offset from the raycast hit point.
        _plantAssetOffSets = new Vector3[_plantPrefabs.Length];
        for (var i = 0; i < _plantPrefabs.Length; i++)
        {
            _plantAssetOffSets[i] = _plantPrefabs[i].transform.position;
        }

        PopulateDepths();

        // Offsets and prefabs are indexed by depth, so _plantPrefabs needs at least as many
        // entries as there are depths.
        for (var i = 0; i < _plants.Length; i++)
        {
            foreach (var plant in _plants[i])
            {
                plant.Setup(_waterSurfaceOffSet, _plantAssetOffSets[i]);
            }
        }

        // Set only after every plant is placed and set up, because the simulation waits on this
        // flag.
        _isSetup = true;
    }

    private void OnDestroy()
    {
        _plantMaterial.color = _originalPlantMaterialColor;

        // Make sure the biomass count is not transferred to another game instance
        foreach (var material in _biomassScalingMaterials)
        {
            material.SetFloat(_biomassScalingID, 0);
        }
    }

    /// <summary>
    /// Populates the different depths with plants.
    /// </summary>
    private void PopulateDepths()
    {
        for (var i = 0; i < _depthsCount; i++)
        {
            GeneratePlants(i);
        }
    }

    /// <summary>
    /// Generates plants in within the water body based on the model.
    /// </summary>
    /// <param name="depthIndex">The index of the current depth in which the plants will be generated.</param>
    private void GeneratePlants(int depthIndex)
    {
        Vector3 pos;
        var minX = _cornerNegNeg.x;
        var maxX = _cornerPosPos.x;
        var minZ = _cornerNegNeg.z;
        var maxZ = _cornerPosPos.z;
        var minY = _waterDepths[depthIndex] + _waterSurfaceOffSet;
        var maxY = _waterSurfaceOffSet;
        double maxPlantCount = 0;
        var minPlantCount = double.MaxValue;
        // The fallback spacing when the model throws, which gives a very sparse grid.
        var increment = maxX;
        double[] currentDepth;
        if (depthIndex > 0)
        {
            // Lowers the band's top to the previous band's floor, so bands do not overlap.
            maxY += _waterDepths[depthIndex - 1];
        }

        try
        {
            currentDepth = DetermineCurrentDepth(depthIndex);

            // A depth with no positive model value gets no plants at all.
            if (IsEmpty(currentDepth)) return;

            _firstUsefulHeightIndices[depthIndex] = GetFirstUsefulHeightIndex(currentDepth);
            _firstGrowthIndices[depthIndex] = GetFirstGrowthIndex(currentDepth);

            // The count range is scanned only from the first day with a useful height. Only
            // positive counts can become the minimum.
            for (var i = COUNTSTARTINDEX + _firstUsefulHeightIndices[depthIndex];
                 i < INDBIOMASSSTARTINDEX; i++)
            {
                if (currentDepth[i] > maxPlantCount)
                {
                    maxPlantCount = currentDepth[i];
                    _plantCountMinimaAndMaxima[depthIndex * 2 + 1] = maxPlantCount;
                }

                if (currentDepth[i] < minPlantCount && currentDepth[i] > 0)
                {
                    minPlantCount = currentDepth[i];
                    _plantCountMinimaAndMaxima[depthIndex * 2] = minPlantCount;
                }
            }

            for (var i = INDBIOMASSSTARTINDEX;
                 i < HEIGHTSTARTINDEX; i++)
            {
                // This field is never reset between depths, so it becomes the maximum over all
                // depths processed so far.
                if (currentDepth[i] > _individualBiomassMaximum)
                {
                    _individualBiomassMaximum = currentDepth[i];
                }
            }

            _individualBiomassMaximumFactor = Mathf.Sqrt((float)_individualBiomassMaximum);

            // When the two counts differ, passing the maximum as value makes the result
            // _performanceMaximumPlantCount. When they are equal, InverseLerp returns 0 and the
            // result is _plausibleMinimumPlantCount.
            var plantCount = AdjustCountForPerformance((float)minPlantCount,
                (float)maxPlantCount, (float)maxPlantCount);

            // Treats the count as plants per square unit. A count of 9 gives a spacing of 1/3.
            increment = 1f / Mathf.Sqrt(plantCount);
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning("Model not calculated yet: " + e);
        }
        catch (Exception e)
        {
            Debug.LogError("Unhandled Exception: " + e);
        }

        var waterHeightOffSet = Mathf.Abs(minY) + Mathf.Abs(_waterSurfaceOffSet);
        for (var x = minX; x < maxX; x += increment)
        {
            for (var z = minZ; z < maxZ; z += increment)
            {
                // The jitter is at most about 0.45 of the spacing on each axis, so a point stays
                // within its own grid cell.
                var raycastStart = GenerateNoiseForPoint(x, _waterSurfaceOffSet, z, increment * 0.45f);
                if (Physics.Raycast(raycastStart, Vector3.down, out var hit, waterHeightOffSet, _hitLayerMask))
                {
                    pos = hit.point;
                    // Only hits inside this depth's band spawn a plant.
                    if (pos.y > minY && pos.y <= maxY)
                    {
                        _plantsPerDepth[depthIndex] += 1;
                        var plant = Instantiate(_plantPrefabs[depthIndex],
                            pos + _plantAssetOffSets[depthIndex],
                            Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), _plantCollection.transform);

                        _plants[depthIndex].Add(plant.GetComponent<Plant>());
                        _plantsGameObjects[depthIndex].Add(plant);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets the index of the first height avec that is a useful height to render for the current depth.
    /// </summary>
    /// <param name="currentDepth">The current depth that is processed.</param>
    /// <returns>An integer that represents the index of the first useful height.</returns>
    private int GetFirstUsefulHeightIndex(double[] currentDepth)
    {
        // Returns the day offset of the first height above 0.1. If no day qualifies it returns 0,
        // which looks the same as day 0.
        var j = 0;
        for (var i = HEIGHTSTARTINDEX; i < HEIGHTSTARTINDEX + 365; i++)
        {
            if (currentDepth[i] > 0.1)
            {
                return j;
            }
            j++;
        }

        return 0;
    }

    /// <summary>
    /// Gets the first day on which the plants grow in the current depth.
    /// </summary>
    /// <param name="currentDepth">The current depth these plants are in.</param>
    /// <returns>An integer that represents the day on which the plants start growing.</returns>
    private int GetFirstGrowthIndex(double[] currentDepth)
    {
        // Returns the first day with any positive height, or 0 when there is none.
        var j = 0;
        for (var i = HEIGHTSTARTINDEX; i < HEIGHTSTARTINDEX + 365; i++)
        {
            if (currentDepth[i] > 0)
            {
                return j;
            }
            j++;
        }

        return 0;
    }

    /// <summary>
    /// Determines whether the current depth to be generated is empty of not.
    /// </summary>
    /// <param name="currentDepth">The depth of the body of water to check.</param>
    /// <returns>True when the depth is empty, false otherwise.</returns>
    private bool IsEmpty(double[] currentDepth)
    {
        foreach (var value in currentDepth)
        {
            if (value > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Adjusts the calculated count of plants based the computer's performance.
    /// </summary>
    /// <param name="min">The minimum of this depth.</param>
    /// <param name="max">The maximum of this depth.</param>
    /// <param name="value">The value that is to be adjusted.</param>
    /// <returns>A float that represents the factors by which to increment in the x and z axis.</returns>
    private float AdjustCountForPerformance(float min, float max, float value)
    {
        var factor = Mathf.InverseLerp(min, max, value);
        return Mathf.Lerp(_plausibleMinimumPlantCount, _performanceMaximumPlantCount, factor);
    }

    /// <summary>
    /// Generates noise over an original vector by applying Perlin noise onto the X and Z planes,
    /// and giving the resulting noise a chance to be inverted.
    /// </summary>
    /// <param name="x">X-value of the vector to be manipulated using noise.</param>
    /// <param name="unchangedY">Y-value of the vector that will remain unchanged.</param>
    /// <param name="z">Z-value of the vector to be manipulated using noise.</param>
    /// <param name="scale">Multiplier that determines the range of the noise.</param>
    /// <returns>A Vector3 that is the result of generating noise over the original input.</returns>
    private Vector3 GenerateNoiseForPoint(float x, float unchangedY, float z, float scale)
    {
        var newX = Mathf.PerlinNoise(x, z) * scale;
        // Both axes start from the same noise magnitude. Sign and scaling are then chosen
        // separately for each axis.
        var newZ = newX;
        // Each sign flip has about even odds.
        if (Random.Range(-1f, 1f) > 0f) newX *= -1;
        if (Random.Range(-1f, 1f) > 0f) newZ *= -1;

        newX *= Random.Range(randomNoiseMultiplier, 1f);
        newZ *= Random.Range(randomNoiseMultiplier, 1f);

        return new Vector3(x + newX, unchangedY, z + newZ);
    }

    /// <summary>
    /// Determines the current depth based on the given index.
    /// </summary>
    /// <param name="depthIndex">The index of the depth to return.</param>
    /// <returns>A collection of values that represent the depth.</returns>
    private double[] DetermineCurrentDepth(int depthIndex)
    {
        switch (depthIndex)
        {
            case 0:
                return _depth01;
            case 1:
                return _depth02;
            case 2:
                return _depth03;
            case 3:
                return _depth04;
        }

        // Unknown indices get an all-zero array of full length, which IsEmpty treats as empty.
        return new double[1460];
    }

    /// <summary>
    /// Determines the scaling of the plant asset.
    /// </summary>
    /// <param name="biomass">The biomass amount to use to determine the scaling.</param>
    private float DeterminePlantThicknessScaling(float biomass)
    {
        // Maps the square root of biomass onto 0 to 5, clamped at the maximum. A maximum of 100
        // gives a factor of 10, so a biomass of 25 scales to 2.5.
        return Mathf.Lerp(0f, 5f, Mathf.InverseLerp(0,
            (float)_individualBiomassMaximumFactor, Mathf.Sqrt(biomass)));
    }

    /// <summary>
    /// Removes plants according to the changes in the changes in the count data of the current day.
    /// </summary>
    /// <param name="day">The current day of the simulation to determine the needed count value.</param>
    public void KillPlants(int day)
    {
        // Day 0 is skipped because each step compares against the previous day.
        if (day == 0) return;

        var newTotalPlantCount = 0;

        for (var i = 0; i < _depthsCount; i++)
        {
            var currentDepth = DetermineCurrentDepth(i);

            if (IsEmpty(currentDepth)) continue;
            var previous = currentDepth[day - 1 + COUNTSTARTINDEX];
            var current = currentDepth[day + COUNTSTARTINDEX];

            // With no drop, or before the first useful height day, no plant is removed. The
            // depth's plants count toward the total only from its first growth day on.
            if (previous <= current ||
                current == 0 && previous == 0 ||
                day < _firstUsefulHeightIndices[i])
            {
                if (day >= _firstGrowthIndices[i])
                {
                    newTotalPlantCount += _plants[i].Count;
                }
                continue;
            }

            // The previous count exceeds the current one here. A drop from 200 to 150 gives 0.25,
            // so 10 of 40 plants are removed, after truncation.
            var killQuotient = (previous - current) / previous;

            var killAmount = (int)(_plants[i].Count * killQuotient);

            for (var j = 0; j < killAmount; j++)
            {
                var kIndex = Random.Range(0, _plants[i].Count - 1);

                // Deactivated rather than destroyed, and removed from both lists at the same index
                // so that they stay aligned.
                _plantsGameObjects[i][kIndex].SetActive(false);
                _plantsGameObjects[i].RemoveAt(kIndex);
                _plants[i].RemoveAt(kIndex);
            }

            var count = _plants[i].Count;

            _plantsPerDepth[i] = count;
            newTotalPlantCount += count;
        }

        _totalPlantCount = newTotalPlantCount;
    }

    /// <summary>
    /// Updates the biomass of all plants.
    /// </summary>
    /// <param name="day">The day to use to determine the needed biomass from the data.</param>
    public void UpdateBiomass(int day)
    {
        if (day == 0) return;

        for (var i = 0; i < _depthsCount; i++)
        {
            var currentDepth = DetermineCurrentDepth(i);

            if (IsEmpty(currentDepth)) continue;
            var individualBiomass = currentDepth[INDBIOMASSSTARTINDEX + day];

            // A zero value leaves the previous scale on the material.
            if (individualBiomass == 0) continue;

            var scalingValue = DeterminePlantThicknessScaling((float)individualBiomass);
            // One value per depth material is applied to every object that uses it.
            _biomassScalingMaterials[i].SetFloat(_biomassScalingID, scalingValue);
        }
    }

    /// <summary>
    /// Updates the height of the plants.
    /// </summary>
    /// <param name="day">The day to use to determine the needed height value.</param>
    public void UpdateHeight(int day)
    {
        if (day == 0) return;

        for (var i = 0; i < _depthsCount; i++)
        {
            var currentDepth = DetermineCurrentDepth(i);

            if (IsEmpty(currentDepth)) continue;
            // An unchanged height needs no update. Plants removed in KillPlants are no longer in
            // _plants and do not grow.
            if (currentDepth[day + HEIGHTSTARTINDEX] ==
                currentDepth[day - 1 + HEIGHTSTARTINDEX]) continue;

            foreach (var plant in _plants[i])
            {
                plant.Grow(currentDepth[day + HEIGHTSTARTINDEX],
                    currentDepth[day - 1 + HEIGHTSTARTINDEX]);
            }
        }
    }
    #endregion
}
