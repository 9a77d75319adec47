using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// This script is in charge of calling external functions to display the correct menu state before starting the simulation.
/// </summary>
public class MainMenu : MonoBehaviour {
    [Header("Buttons")]
    [SerializeField] private Button _optionsButton;
    [SerializeField] private Button _calculationButton;
    [SerializeField] private Button _lakeButton;
    [SerializeField] private Button[] _remainingButtons;

    [Header("Messages")]
    [SerializeField] private bool _logMessages;
    [SerializeField] private GameObject _calculationMessage;
    [SerializeField] private TextMeshProUGUI _calculationMessageText;

    // Sets the Lake Button Interactability.
    public void SetLakeButtonInteractability(bool interactable) {
        _lakeButton.interactable = interactable;
    }

    // Sets the Calculation Button Interactability.
    public void SetCalculationButtonInteractability(bool interactable) {
        _calculationButton.interactable = interactable;
    }

    // Sets the Options Button Interactability.
    public void SetOptionsButtonInteractibility(bool interactable) {
        _optionsButton.interactable = interactable;
    }

    // Sets the Interactability of the Remaining Buttons.
    private void SetRemainingButtonsInteractability(bool interactable) {
        foreach (var button in _remainingButtons) {
            button.interactable = interactable;
        }
    }

    // Sets all Buttons' Interactability.
    public void SetAllButtonsInteractibility(bool interactable) {
        SetLakeButtonInteractability(interactable);
        SetCalculationButtonInteractability(interactable);
        SetOptionsButtonInteractibility(interactable);
        SetRemainingButtonsInteractability(interactable);
    }

    // Displays the Calculation Message.
    public void DisplayCalculationMessage(bool isDisplayed) {
        _calculationMessage.SetActive(isDisplayed);

        if (_logMessages && isDisplayed) {
            Debug.LogWarning(_calculationMessageText.text);
        }
    }

    // Loads the Simulation Scene.
    public void LoadLakeScene() {
        SceneManager.LoadScene("SampleScene");
    }

    /// <summary>
    /// Opens the documentation(s).
    /// </summary>
    public void OpenDocumentation() {
        Application.OpenURL("https://docs.example/project/-/wikis/Documentation/MGM-Simulation");
        Application.OpenURL("https://docs.example/project/-/wikis/Documentation/Julia-Unity-Package-Documentation");
        Application.OpenURL("https://code.example/model-author/MGM");
    }
}
