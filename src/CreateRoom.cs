/*
 * Shows or hides the loading screen object this component holds.
 */
using UnityEngine;

public class CreateRoom : MonoBehaviour {

    public GameObject loadingScreen;

    public void ToggleLoadingScreen(bool show) {
        loadingScreen.SetActive(show);
    }
}
