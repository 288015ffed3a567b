/*
 * Holds static references to the controllers, each assigned in that controller's own Awake, plus
 * the app id sent in API calls. Each frame it handles the Escape key. On the MainMenu scene, a
 * first press shows a toast and a second press within 3 seconds quits; on any other scene it
 * navigates back through RootController.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

    static public AudioController audioController;
    static public DataController dataController;
    static public TextController textController;
    static public ResourceController resourceController;
    static public BelvanorAPIController belvanorAPIController;

    public const int APP_ID = 12;

    private int btnBack = 0;
    /// <summary>
    /// Starts far in the past so the first press is never treated as a repeat.
    /// </summary>
    private float btnBackTime = -100;

    private GameObject toast;

    public void Awake(){
        toast = transform.Find("Canvas/Toast").gameObject;
    }

    public void Update()
    {
        btnBackAndroid();
    }

    public void btnBackAndroid(){
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // A press more than 3 s after the toast restarts the sequence. With the toast at t=10,
            // a press at t=14 shows the toast again instead of quitting.
            if (btnBackTime + 3f < Time.time)
            {
                btnBack = 0;
            }

            Scene scene = SceneManager.GetActiveScene();
            if (scene.name == "MainMenu" && btnBack == 0)
            {
                showToast();
                btnBackTime = Time.time;
                btnBack = 1;
            }
            else if (SceneManager.GetActiveScene ().name == "MainMenu" && btnBack == 1)
            {
                Application.Quit ();
                // Application.Quit has no effect in the editor, so in the macOS editor play is
                // paused instead.
                if (Application.platform == RuntimePlatform.OSXEditor) {
                    Debug.Break ();
                }
                btnBack = 0;
            }else{
                btnBack = 0;
                RootController.GoBack();
            }
        }
    }

    public void showToast()
    {
        if(toast){
            toast.SetActive(true);
        }
    }
}
