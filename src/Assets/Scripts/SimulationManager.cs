using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SimulationManager : MonoBehaviour
{
    #region Variables
    private int _day;
    [SerializeField, Range(0.1f, 10f)]
    private float _dayLengthInSeconds;
    private WaitForSeconds _waitForDayLength;

    [SerializeField]
    private WaterManager _waterManager;
    [SerializeField]
    private PlantGenerator _plantGenerator;
    [SerializeField]
    private DataDisplayer _dataDisplayer;
    [SerializeField]
    private PauseSimulationManager _pauseSimulationManager;
    #endregion
    #region Properties
    public int Day
    {
        get
        {
            return _day;
        }
    }
    #endregion
    #region Functions/Methods
    /// <summary>
    /// Sets up the wait for seconds of the day length as a means of symolising the passing of time.
    /// </summary>
    private void Awake()
    {
        // Created once and reused every day, so later edits to _dayLengthInSeconds have no effect
        // until UpdateWaitForDayLength replaces this instance.
        _waitForDayLength = new WaitForSeconds(_dayLengthInSeconds);
    }

    /// <summary>
    /// Starts the coroutine that starts the simulation.
    /// </summary>
    private void Start()
    {
        MessageDisplay.Instance.DisplayMessage("You will see a generic rendering which is not related to the original body of water!");
        StartCoroutine(WaitForSetupCoroutine());
    }

    /// <summary>
    /// Ends one day in the simulation, and decides when the simulation has to stop.
    /// </summary>
    /// <returns>IEnumator instance used for the IEnumator pattern.</returns>
    [SuppressMessage("ReSharper", "IteratorNeverReturns")]
    private IEnumerator SimulationCoroutine()
    {
        // Runs days 0 to 364, so the simulation stops after 365 days.
        while (_day < 365)
        {
            // While paused, it waits one frame and checks again, and the day does not advance.
            if (_pauseSimulationManager.IsSimulationPaused)
            {
                yield return null;
                continue;
            }

            // C# forbids yield return inside a try that has a catch, so each step gets its own try
            // and the frame yields sit between them. A NullReferenceException ends the simulation
            // for good.
            try
            {
                _dataDisplayer.UpdateDailyChangingValues(_day);
            }
            catch (System.NullReferenceException)
            {
                yield break;
            }

            yield return null;

            try
            {
                _waterManager.UpdateWater(_day);
            }
            catch (System.NullReferenceException)
            {
                yield break;
            }

            yield return null;

            try
            {
                // Kills run before the height and biomass updates, so removed plants are no longer
                // grown.
                _plantGenerator.KillPlants(_day);
            }
            catch (System.NullReferenceException)
            {
                yield break;
            }

            yield return null;

            try
            {
                _plantGenerator.UpdateHeight(_day);
            }
            catch (System.NullReferenceException)
            {
                yield break;
            }

            yield return null;

            try
            {
                _plantGenerator.UpdateBiomass(_day);
            }
            catch (System.NullReferenceException)
            {
                yield break;
            }
            
            // The day ends only after all updates and this wait, and then the counter advances.
            yield return _waitForDayLength;

            _day++;
        }
    }

    /// <summary>
    /// Waits until all the necessary scripts have been setup, to then start the simulation.
    /// </summary>
    /// <returns>IEnumerator instance used for the IEnumerator pattern.</returns>
    private IEnumerator WaitForSetupCoroutine()
    {
        while (!IsSetup())
        {
            yield return null;
        }

        StartCoroutine(SimulationCoroutine());
    }

    /// <summary>
    /// Determines if the necessary scripts have been setup up to be able to properly start the simulation.
    /// </summary>
    /// <returns>True when all necessary scripts have been setup, false otherwise.</returns>
    private bool IsSetup()
    {
        // The pause manager is not part of this check.
        return _waterManager.IsSetup && _plantGenerator.IsSetup && _dataDisplayer.IsSetup;
    }

    /// <summary>
    /// Updates the day length by accessing the PauseMenu of the pauseSimulationManager.
    /// </summary>
    public void UpdateWaitForDayLength()
    {
        // The running day keeps waiting on the old instance, so the new length applies from the
        // next day on.
        _waitForDayLength = new WaitForSeconds(_pauseSimulationManager.PauseMenu.DayLengthSliderValue);
    }
    #endregion
}
