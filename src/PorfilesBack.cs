using UnityEngine;

/// <summary>
/// Back button whose target scene is fixed.
/// </summary>
public class PorfilesBack : MonoBehaviour {
    /// <summary>
    /// To ensure that when we go back, it always returns to the main scene
    /// </summary>
    public void BackButton() {
        BelvanorLoader.LoadScene("MainMenu", true);
    }
}
