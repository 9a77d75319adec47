using UnityEngine;
using TMPro;

/// <summary>
/// Represents a message that can be displayed.<br/>
/// Gets used by the MessageDisplay class to generate messages that can be seen by the user from the console.
/// </summary>
public class Message : MonoBehaviour {
    /// <summary>
    /// Reference to the text object.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _messageText;

    /// <summary>
    /// Sets the content of the message.
    /// </summary>
    public string MessageContent {
        set => _messageText.text = value;
    }
}
