/*
 * Connects Unity menus to a Julia lake model and keeps every input and result in static fields, so
 * they are shared by all instances. Start loads the model dependencies, asks Julia for the lake
 * and species counts, reads lake names from config files and then enables the menu buttons.
 * CHARISMA must come after that setup: it reads the menu choices, clamps them, skips a pair that
 * was just computed, calls the Julia function and unpacks the output into the public arrays.
 */
using System;
using System.Collections;
using JuliaPlugin;
using static JuliaPlugin.JuliaBase;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.IO;

using Debug = UnityEngine.Debug;


public class CharismaManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private MainMenu _mainMenu;
    [SerializeField]
    private OptionsMenu _optionsMenu;


    /// <summary>
    /// Julia function handles are resolved by name on first use and cached; a zero wrapped pointer
    /// means they are not resolved yet.
    /// </summary>
    private static JuliaFunction _countLakesAndSpecies;
    // contains an MArray (2,1) of Float64
    private static JuliaValue _charismaOut;

    private static JuliaFunction _charismaUnityFunction;

    private static int _lakeCount = 0;
    private static int _speciesCount = 0;

    private const string CONFIGPATH = "./input/general.config.txt";

    [SerializeField]
    private static int _chosenLake = 1;
    private static string _chosenLakeName = "";

    [SerializeField]
    private static int _chosenSpecies = 1;

    /// <summary>
    /// Both start at 0, while the requested lake is the dropdown index plus one, so a first request
    /// can't match the lake check.
    /// </summary>
    private static int _lastCalculatedLake;
    private static int _lastCalculatedSpecies;


    private static double[] _depthOne;
    private static double[] _depthTwo;
    private static double[] _depthThree;
    private static double[] _depthFour;
    private static double[] _waterTemperature;
    private static double[] _waterSurfaceIrradiance;
    private static double[] _waterLevelChange;

    private static double _waterLightAttenuation;

    /// <summary>
    /// A default JuliaValue has a zero pointer, so this is true only after CalculateCharisma has
    /// stored a result.
    /// </summary>
    private static bool IsOutputCalculated => _charismaOut.wrapped != IntPtr.Zero;


    public static int LakeCount => _lakeCount;
    public static int SpeciesCount => _speciesCount;

    public static int Lake => _chosenLake;
    public static string LakeName => _chosenLakeName;
    public static int Species => _chosenSpecies;

    public static double[] DepthOne => _depthOne;
    public static double[] DepthTwo => _depthTwo;
    public static double[] DepthThree => _depthThree;
    public static double[] DepthFour => _depthFour;
    public static double[] WaterTemperature => _waterTemperature;
    public static double[] WaterSurfaceIrradiance => _waterSurfaceIrradiance;
    public static double[] WaterLevelChange => _waterLevelChange;
    public static double WaterLightAttenuation => _waterLightAttenuation;
    
    
    
    
    private void Start()
    {
        if (_mainMenu != null)
        {
            // The fields are static, so a result computed by an earlier instance still enables the
            // lake button here.
            _mainMenu.SetLakeButtonInteractability(IsOutputCalculated);

            _mainMenu.SetOptionsButtonInteractibility(false); // we want to show later when the lake and species count are loaded
            _mainMenu.SetCalculationButtonInteractability(false);
        }

        InitCharisma();
    }

    private void OnDisable()
    {
        // Shuts down the Julia runtime that every Julia call in this class depends on.
        JuliaBase.Instance.Exit();
    }

    /// <summary>
    /// Order matters: dependencies must load before Julia symbols are evaluated, and _lakeCount
    /// must be set before GetLakeNames sizes its array.
    /// </summary>
    private void InitCharisma()
    {
        LoadInclusions();
        GetLakeAndSpeciesCounts();

        _optionsMenu.LakeNames = GetLakeNames();

        UpdateSliders();

        _mainMenu.SetOptionsButtonInteractibility(true);
        _mainMenu.SetCalculationButtonInteractability(true);
    }

    private void LoadInclusions()
    {
        JuliaModelHandler.LoadModelDependencies();
    }

    private void GetLakeAndSpeciesCounts()
    {
        if (_countLakesAndSpecies.wrapped == IntPtr.Zero)
        {
            // Evaluates the symbol's name to get the function value, then keeps its pointer for
            // later calls.
            _countLakesAndSpecies = new JuliaFunction(JuliaBase.Instance.EvalString("count_lakes_and_species").wrapped);
        }

        // returned a vector with two elements
        var v = _countLakesAndSpecies.Invoke().AsArray1D<long>();
        // Element 0 is the lake count and element 1 the species count, narrowed from Julia Int64
        // to int.
        _lakeCount = (int)v[0];
        _speciesCount = (int)v[1];

        string text = "Available Lakes: " + _lakeCount + ", Available Species: " + _speciesCount;
        MessageDisplay.Instance.DisplayMessage(text);
    }

    private string[] GetLakeNames()
    {
        // The relative path is resolved against the process's working directory.
        var configLines = File.ReadAllLines(CONFIGPATH);
        string lakesConfigLine = null;

        // find the line that contains all the config files and their path
        foreach (var line in configLines)
        {
            if (line.StartsWith("lakes"))
            {
                lakesConfigLine = line;
                break;
            }
        }

        if (lakesConfigLine == null)
        {
            MessageDisplay.Instance.DisplayWarning("Could not find 'lakes' in general.config.txt!");
            // A null return leaves the options menu with no lake names, and later lookups into
            // LakeNames depend on them.
            return null;
        }

        // Splits on single spaces only, so two spaces in a row yield an empty path token.
        var paths = lakesConfigLine.Split(' '); // first is the variable name, the rest are the paths to the configs
        if (paths.Length - 1 < _lakeCount)
        {
            MessageDisplay.Instance.DisplayWarning("Not enough lake config paths were found!");
        }
        else if (paths.Length - 1 > _lakeCount)
        {
            MessageDisplay.Instance.DisplayWarning("Too many lake config paths were found!");
        }

        // initialize list with lake numbers, will be changed to a lake name if we find one
        var names = new string[_lakeCount];
        for(int i = 0; i < names.Length; i++)
        {
            names[i] = "Lake "+(i+1);
        }


        // Extra paths beyond _lakeCount are ignored, and missing ones keep their default names.
        // For example, "lakes a.txt b.txt" with three lakes gives file names for lakes 1 and 2 and
        // leaves "Lake 3".
        for (int i = 1; i < paths.Length && i <= names.Length; i++)
        {
            var lines = File.ReadAllLines(paths[i]);
            for (int l = 0; l < lines.Length; l++)
            {
                if (lines[l].StartsWith("Name"))
                {
                    // If a file has several Name lines, the last one wins; Replace also removes
                    // "Name " anywhere else in the line.
                    names[i - 1] = lines[l].Replace("Name ", "");
                }
            }
        }

        return names;
    }
    
    private void UpdateSliders()
    {
        _optionsMenu.UpdateSpeciesSlider(_speciesCount);
    }
 
    public void CHARISMA()
    {
        // Runs as a coroutine so it can yield once to update the interface before the blocking
        // Julia call.
        StartCoroutine(CharismaCoroutine());
    }

    private IEnumerator CharismaCoroutine()
    {
        // The dropdown is zero-based and the model is one-based, so dropdown 0 becomes lake 1.
        _chosenLake = (int)_optionsMenu.LakeDropdownValue + 1;
        _chosenLakeName = _optionsMenu.LakeNames[(int)_optionsMenu.LakeDropdownValue];

        _chosenSpecies = (int)_optionsMenu.SpeciesSliderValue;

        int lakeIndex = _chosenLake;
        int speciesIndex = _chosenSpecies;

        if (_lakeCount == 0 || _speciesCount == 0)
        {
            var text = "Lake count or species count were not set or are 0 and have therefore no content! \n"
            + "_lakeCount: " + _lakeCount + ", _speciesCount: " + _speciesCount;
            MessageDisplay.Instance.DisplayWarning(text);
            yield break;
        }

        // Only the upper bound is clamped; for example, a request for lake 5 with 3 lakes runs
        // lake 3.
        if (lakeIndex > _lakeCount)
        {
            lakeIndex = _lakeCount;
            var text = "Chosen lake index was out of bounds! "
                + "Instead the index of the last available lake was used: " + _lakeCount;
            MessageDisplay.Instance.DisplayWarning(text);
        }
        if (speciesIndex > _speciesCount)
        {
            speciesIndex = _speciesCount;
            var text = "Chosen species index was out of bounds! "
                + "Instead the index of the last available species was used: " + _speciesCount;
            MessageDisplay.Instance.DisplayWarning(text);
        }

        // Compares the clamped indices with the last computed pair, so choosing the same lake and
        // species again skips the model run.
        if(_lastCalculatedLake == lakeIndex && _lastCalculatedSpecies == speciesIndex)
        {
            var text = "The Result for Lake (" + _optionsMenu.LakeNames[lakeIndex - 1] + ") and Species (" + speciesIndex + ") is already calculated.";
            MessageDisplay.Instance.DisplayMessage(text);
            yield break;
        }

        if (_mainMenu != null)
        {
            _mainMenu.SetAllButtonsInteractibility(false);
            _mainMenu.DisplayCalculationMessage(true);
        }
        // Yielding lets Unity draw the disabled buttons and the calculation message before
        // CalculateCharisma blocks the frame.
        yield return new WaitForSeconds(0.25f);

        CalculateCharisma(lakeIndex, speciesIndex);

        // The output holds two groups: group 1 holds the four depth entries and group 2 holds the
        // water entries.
        int depthDataIndex = 1;
        int waterDataIndex = 2;
        // Depth entries are matrices, so they are flattened by MatrixToArray before being copied
        // as double arrays.
        _depthOne = JuliaBase.Instance.MatrixToArray(JuliaBase.Instance.GetFromDimTwo(_charismaOut, depthDataIndex, 1)).AsArray1D<double>();
        _depthTwo = JuliaBase.Instance.MatrixToArray(JuliaBase.Instance.GetFromDimTwo(_charismaOut, depthDataIndex, 2)).AsArray1D<double>();
        _depthThree = JuliaBase.Instance.MatrixToArray(JuliaBase.Instance.GetFromDimTwo(_charismaOut, depthDataIndex, 3)).AsArray1D<double>();
        _depthFour = JuliaBase.Instance.MatrixToArray(JuliaBase.Instance.GetFromDimTwo(_charismaOut, depthDataIndex, 4)).AsArray1D<double>();
        
        // Water entries 1 to 3 are already vectors and are read directly.
        _waterTemperature = JuliaBase.Instance.GetFromDimTwo(_charismaOut, waterDataIndex, 1).AsArray1D<double>();
        _waterSurfaceIrradiance = JuliaBase.Instance.GetFromDimTwo(_charismaOut, waterDataIndex, 2).AsArray1D<double>();
        _waterLevelChange = JuliaBase.Instance.GetFromDimTwo(_charismaOut, waterDataIndex, 3).AsArray1D<double>();
        // Water entry 4 is read as a single Float64 at inner index 1.
        _waterLightAttenuation = JuliaBase.Instance.GetFromDimThree(_charismaOut, waterDataIndex, 4, 1).UnboxFloat64;

        if (_mainMenu != null)
        {
            _mainMenu.DisplayCalculationMessage(false);
            _mainMenu.SetAllButtonsInteractibility(true);
        }
    }

    /// <summary>
    /// Replaces _charismaOut with the new result and records the indices that the coroutine's
    /// repeat check compares against.
    /// </summary>
    private void CalculateCharisma(int lakeIndex, int speciesIndex)
    {
        if (_charismaUnityFunction.wrapped == IntPtr.Zero)
        {
            _charismaUnityFunction = new JuliaFunction(JuliaBase.Instance.EvalString("CHARISMA_Unity").wrapped);
        }
        _charismaOut = _charismaUnityFunction.Invoke(JuliaValue.Wrap(lakeIndex), JuliaValue.Wrap(speciesIndex));

        // LakeNames is zero-based, so the one-based lakeIndex is shifted down by one.
        string text = "Calculated: Lake ("+ _optionsMenu.LakeNames[lakeIndex - 1] + "), Species (" + speciesIndex + ")";
        MessageDisplay.Instance.DisplayMessage(text);

        _lastCalculatedLake = lakeIndex;
        _lastCalculatedSpecies = speciesIndex;
    }
}
