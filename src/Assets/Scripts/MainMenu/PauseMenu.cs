using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// This script is in charge of the behaviour of the pause menu: main menu button and the day length slider.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    private float _dayLengthValue = 0.25f;

    [SerializeField] private GameObject _subMenu;

    [SerializeField] private Slider _dayLengthSlider;
    [SerializeField] private TextMeshProUGUI _dayLengthDisplayer;

    public float DayLengthSliderValue => _dayLengthSlider.value / 4;

    private void Start() {
        _dayLengthSlider.value = _dayLengthValue * 4;

        // Update the displayer value.
        UpdateDayLengthSliderDisplay();
    }

    public void ReturnToMainMenu() {
        SceneManager.LoadScene("MainMenu");
    }

    public void OpenSettings() {
        _subMenu.SetActive(true);
    }

    // Function to update the day length slider display.
    public void UpdateDayLengthSliderDisplay() {
        var value = _dayLengthSlider.value / 4;

        if (value % 1 == 0) { // If integer value: display a zero behind the comma.
            _dayLengthDisplayer.text = value.ToString() + ",00";
        } else if (value % 1 == 0.5) { // If value has only one digit behind the comma: display another zero.
            _dayLengthDisplayer.text = value.ToString() + "0";
        } else { // If value has two digits behind the comma: just display it.
            _dayLengthDisplayer.text = value.ToString();
        }
    }
}
