using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JuliaPlugin;

/// <summary>
/// This script is in charge of the behaviour of the main menu, its buttons and submenu.
/// </summary>
public class StartMenu : MonoBehaviour {
    [Header("Buttons")]
    [SerializeField] private Button _startButton;
    [SerializeField] private Button _installationButton;
    [SerializeField] private Button _exitButton;
    [Space(5f)]
    [Header("Installation Sub Menu")]
    [SerializeField] private GameObject _subHeadline;
    [SerializeField] private GameObject _subButtons;
    [SerializeField] private Button _checkButton;
    [SerializeField] private Button _directoryButton;
    [SerializeField] private TMP_InputField _directoryInputField;
    [SerializeField] private Button _downloadButton;
    [SerializeField] private Button _closeButton;
    [Space(5f)]
    [Header("Messages")]
    [SerializeField] private GameObject _restartMessage;
    [SerializeField] private TextMeshProUGUI _restartMessageText;
    [SerializeField] private GameObject _pathMessage;
    [SerializeField] private TextMeshProUGUI _pathMessageText;

    private void OnEnable() {
        // Add function to events.
        JuliaInstallationManager.RequestPathOrDownload.AddListener(OpenInstalltionSubMenu);
        JuliaInstallationManager.RequestRestart.AddListener(RequestRestart);
    }

    private void OnDisable() {
        // Remove function from events.
        JuliaInstallationManager.RequestPathOrDownload?.RemoveListener(OpenInstalltionSubMenu);
        JuliaInstallationManager.RequestRestart?.RemoveListener(RequestRestart);

        // Close potential open installation submenu.
        CloseInstalltionSubMenu();
    }

    // Closes the application.
    public void CloseApplication() {
        Application.Quit();
    }

    // Opens the installation submenu.
    public void OpenInstalltionSubMenu() {
        // Display path message.
        DisplayPathMessage(true);

        // Start button is not interactable.
        _startButton.interactable = false;

        // Show submenu.
        _subHeadline.SetActive(true);
        _subButtons.SetActive(true);

        // Installation button is not interactable.
        _installationButton.interactable = false;

        // Close button is not interactable.
        _closeButton.interactable = false;
    }

    // Closes the installation submenu.
    public void CloseInstalltionSubMenu() {
        // Don't display path message.
        DisplayPathMessage(false);

        // Start button is interactable.
        _startButton.interactable = true;

        // Installation button is interactable.
        _installationButton.interactable = true;

        // Close button is interactable.
        _closeButton.interactable = true;

        // Hide submenu.
        _subHeadline.SetActive(false);
        _subButtons.SetActive(false);
    }

    // Requests the restart of the application.
    private void RequestRestart() {
        // Display restart message.
        DisplayRestartMessage(true);

        // Start button is not interactable.
        _startButton.interactable = false;

        // No button is interactable.
        _installationButton.interactable = false;
        _checkButton.interactable = false;
        _directoryButton.interactable = false;
        _directoryInputField.interactable = false;
        _downloadButton.interactable = false;
        _closeButton.interactable = false;
    }

    // Displays or closes restart message.
    public void DisplayRestartMessage(bool isDisplayed) {
        _restartMessage.SetActive(isDisplayed);
    }

    // Displays or closes the path message.
    public void DisplayPathMessage(bool isDisplayed) {
        _pathMessage.SetActive(isDisplayed);
    }
}
