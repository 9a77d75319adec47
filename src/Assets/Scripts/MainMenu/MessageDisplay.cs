using UnityEngine;
using JuliaPlugin;

/// <summary>
/// Singleton class that is in charge of displaying messages in the main menu. Also used as the debugger of the assembly.
/// </summary>
public class MessageDisplay : MonoBehaviour, IJuliaPluginDebugger {
    private static MessageDisplay _instance;
    public static MessageDisplay Instance => _instance;

    [SerializeField] private GameObject _messagePrefab;
    [SerializeField] private GameObject _warningMessagePrefab;
    [SerializeField] private GameObject _errorMessagePrefab;
    [SerializeField] private Transform _messageContainer;
    public Transform MessageContainer => _messageContainer;

    /// <summary>
    /// Time after which message disappears again.
    /// </summary>
    [SerializeField] private float _displayTime = 10f;

    private void Awake() {
        // Check whether there already is an existing instance.
        if (_instance == null) {
            _instance = this;
        } else {
            Destroy(this);
        }
    }

    private void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    /// <summary>
    /// The same as Debug.Log but for the MessageDisplay.
    /// </summary>
    /// <param name="message">The message to be printed.</param>
    /// <param name="messagePrefab">The prefab, that represents message.</param>
    private static void Display(GameObject messagePrefab, string message) {
        // Create message.
        var display = Instantiate(messagePrefab, Instance.MessageContainer);
        display.GetComponent<Message>().MessageContent = message;

        // Destroy message after some time.
        Destroy(display, Instance._displayTime);
    }

    /// <summary>
    /// The same as Debug.Log but for the MessageDisplay.
    /// </summary>
    /// <param name="message">The messsage to be printed.</param>
    public void DisplayMessage(string message) {
        if (Application.isPlaying) {
            Display(Instance._messagePrefab, message);
        } else {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// The same as Debug.LogWarning but for the MessageDisplay.
    /// </summary>
    /// <param name="message">The warning to be printed.</param>
    public void DisplayWarning(string message) {
        if (Application.isPlaying) {
            Display(Instance._warningMessagePrefab, message);
        } else {
            Debug.LogWarning(message);
        }
    }

    /// <summary>
    /// The same as Debug.LogError but for the MessageDisplay.
    /// </summary>
    /// <param name="message">The error to be printed.</param>
    public void DisplayError(string message) {
        if (Application.isPlaying) {
            Display(Instance._errorMessagePrefab, message);
        } else {
            Debug.LogError(message);
        }
    }
}
