/*
 * Keeps the most recently awakened instance as a global handle and loads levels by name.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour {

    public static LoadLevel Instance;

    void Awake() {
        Instance = this;
    }

    public void Load(string level) {
        Application.LoadLevel(level);
    }
}
