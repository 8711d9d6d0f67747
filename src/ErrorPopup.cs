/*
 * Shows a message in a popup through a static instance that Awake sets; calling Show before any
 * Awake throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopup : MonoBehaviour {

    static ErrorPopup instance;

    public GameObject popup;
    public Text messageText;

    void Awake() {
        instance = this;
    }

    public static void Show(string message) {
        instance.messageText.text = message;
        instance.popup.SetActive(true);
    }
}
