/*
 * At startup, logs the persistent data path, caps the frame rate at 50 and switches to the App
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitializeOnLoad : MonoBehaviour
{
	[RuntimeInitializeOnLoadMethod]
	static void Initialize()
	{


		Debug.Log($"Path: {Application.persistentDataPath}");
		Application.targetFrameRate = 50;
        // Returning here stops App from reloading itself once it is active.
        if (SceneManager.GetActiveScene().name == "App") {
            return;
        }
		SceneManager.LoadScene("App");

	}
}
