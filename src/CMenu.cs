using UnityEngine;
using UnityEngine.UI;

public class CMenu : MonoBehaviour
{
    #region Methods

    private void Start()
    {
        // Needs CAudioManager.instance to exist before this Start runs, otherwise this throws.
        CAudioManager.instance.Play("Intro Melo", false, false);
        CAudioManager.instance.Play("Creditos", true, false);
    }

    private void Update() { }

    /// <summary>
    /// Public void to start the game on this case it will load the game scene.
    /// </summary>
    public void OnStartGame()
    {
        CAudioManager.instance.Play("Efecto Intro", false, false);
        // "Game" must match a scene name in the build settings; the fade takes 2.0 seconds.
        CLevelHandler.Inst.FadeToScene("Game", 2.0f);
    }
    #endregion
}
