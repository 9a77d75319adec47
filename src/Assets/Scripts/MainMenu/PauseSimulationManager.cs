using UnityEngine;

/// <summary>
/// Manages the pause menu, the pause state and their effect on the simulation, as well as showing the controls in the pause menu.
/// </summary>
public class PauseSimulationManager : MonoBehaviour {
    private bool _isSimulationPaused;
    public bool IsSimulationPaused => _isSimulationPaused;

    [SerializeField] private GameObject _pauseSign;
    [SerializeField] private GameObject _pauseMenu;
    [SerializeField] private GameObject _controlsOverview;

    public PauseMenu PauseMenu => _pauseMenu.GetComponent<PauseMenu>();

    [SerializeField] private CameraController _cameraController;

    private SimulationState _currentSimulationState;

    private void Start() {
        _currentSimulationState = SimulationState.Running;
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            switch (_currentSimulationState) {
                case SimulationState.Running:
                    OpenPauseMenu();
                    _isSimulationPaused = true;
                    _currentSimulationState = SimulationState.PauseMenu;
                    break;
                case SimulationState.PauseMenu:
                    ClosePauseMenu();
                    _pauseSign.SetActive(true);
                    _currentSimulationState = SimulationState.Paused;
                    break;
                case SimulationState.Paused:
                    _isSimulationPaused = false;
                    _pauseSign.SetActive(false);
                    _currentSimulationState = SimulationState.Running;
                    break;
            }
        }
    }

    // Calls functions to perform actions when the pause menu should open.
    private void OpenPauseMenu() {
        Cursor.lockState = CursorLockMode.None;
        _pauseMenu.SetActive(true);

        if (_cameraController) {
            _cameraController.MoveCameraView = false;
        }
    }

    // Calls functions to perform actions when the pause menu should close.
    private void ClosePauseMenu() {
        Cursor.lockState = CursorLockMode.Locked;
        _pauseMenu.SetActive(false);
        _controlsOverview.SetActive(false);

        if (_cameraController) {
            _cameraController.MoveCameraView = true;
        }
    }

    /// <summary>
    /// Closes the pause menu and sets the simulation state to pause.
    /// </summary>
    public void ManuallyClosePauseMenu() {
        ClosePauseMenu();
        _pauseSign.SetActive(true);
        _currentSimulationState = SimulationState.Paused;
    }

    private enum SimulationState {
        PauseMenu,
        Paused,
        Running
    }

}
