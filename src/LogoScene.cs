/*
 * Waits 1.5 seconds after start, then calls Initiate.Fade toward the Game scene in red.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoScene : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        // Invoke finds the method by name, so renaming StartGame breaks this without a compile
        // error.
        Invoke("StartGame", 1.5f);
    }

    void StartGame()
    {
        Initiate.Fade("Game", Color.red, 2.0f);
    }
}
