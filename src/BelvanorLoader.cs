/*
 * Loads scenes asynchronously through one lazily created loader object that persists across
 * scenes, optionally firing Show and Hide animator triggers around the load. The first LoadScene
 * call loads a BelvanorLoaderDatabase asset from Resources, instantiates its prefab and keeps that
 * component as the static instance that runs the loading coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/*
 * Loading Indicator
 * The element loads new scenes in the background and
 * shows a configured animation during the load.
 * */
public class BelvanorLoader : MonoBehaviour
{

    private static BelvanorLoader Instance;
    private const string DATABASE_PATH = "BelvanorLoaderDatabase";

    private BelvanorLoaderDatabase database;

    /// <summary>
    /// Returns early while an instance exists, so the asset is loaded and the prefab instantiated
    /// only when none is set.
    /// </summary>
    private static void RequireInstance()
    {
        if (Instance != null)
            return;

        BelvanorLoaderDatabase dataFile = Resources.Load<BelvanorLoaderDatabase>(DATABASE_PATH);
        GameObject go = Instantiate(dataFile.prefabLoader);
        Instance = go.GetComponent<BelvanorLoader>();
        Instance.database = dataFile;
    }

    void Awake()
    {
        // Keeps the loader alive across scene changes, so its coroutine survives the load it
        // starts.
        DontDestroyOnLoad(gameObject);
    }

    public static void LoadScene(string name, bool showIndicator = false)
    {
        RequireInstance();
        Instance.StartCoroutine(Instance.LoadSceneAsync(name, showIndicator));
    }

    public static void LoadScene(int buildIndex, bool showIndicator = false)
    {
        var scenePath = SceneUtility.GetScenePathByBuildIndex(buildIndex);
        LoadScene(scenePath, showIndicator);
    }

    IEnumerator LoadSceneAsync(string name, bool showIndicator)
    {
        Animator animator = gameObject.GetComponentInChildren<Animator>();
        if (showIndicator)
            animator.SetTrigger(BelvanorLoaderDatabase.TRIGGER_SHOW);

        AsyncOperation loading = SceneManager.LoadSceneAsync(name);
        yield return loading;

        if (showIndicator)
            animator.SetTrigger(BelvanorLoaderDatabase.TRIGGER_HIDE);
    }
}
