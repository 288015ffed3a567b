/*
 * Shared loading overlay: Awake makes the newest instance s_instance, hides the overlay and keeps
 * the object alive across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VideoWaiterController : MonoBehaviour {

    public static VideoWaiterController s_instance;

    public GameObject loading;

    public void Awake()
    {
        s_instance = this;
        loading.SetActive ( false );
        DontDestroyOnLoad(gameObject);
    }

    public void ShowLoading( bool state )
    {
        loading.SetActive(state);
    }

}
