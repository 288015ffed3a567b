/*
 * Draws a two-button menu with the immediate-mode GUI every frame; pressing a button loads the
 * VideoSearch or the ChannelSearch scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour {

    void OnGUI()
    {
        // Each button is half the screen height by integer division, so a 1081-pixel screen gives
        // two 540-pixel buttons.
        if (GUI.Button(new Rect(0, 0, Screen.width, (Screen.height / 2)), "Video Search"))
        {
            Application.LoadLevel("VideoSearch");
        }
        if (GUI.Button(new Rect(0, (Screen.height / 2), Screen.width, (Screen.height / 2)), "Channel Search"))
        {
            Application.LoadLevel("ChannelSearch");
        }
    }
}
