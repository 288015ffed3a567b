/*
 * Waits a set time after the scene starts, then loads the configured next scene through
 * BelvanorLoader, or logs an error when no scene name is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashscreenController : MonoBehaviour {

    public string nextScene = string.Empty;
    public float timeout = 6f;

	void Start () {
        StartCoroutine(LoadNextSceneTimeout());
	}

    IEnumerator LoadNextSceneTimeout()
    {
        // With the default timeout of 6, the switch happens six seconds after Start.
        yield return new WaitForSeconds(timeout);

        // The name is checked only after the wait, so a missing scene is reported once the timeout
        // has passed.
        if ( nextScene == string.Empty )
        {
            Debug.LogError("SPLASHSCREEN ERROR: No scene defined");
            yield break;
        }

        BelvanorLoader.LoadScene(nextScene, true);
    }
}
