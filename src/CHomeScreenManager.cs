/*
 * Handles the home menu buttons. Starting the game fades out the intro music, plays the intro
 * effect and hands InBlackFromStart to a 2-second fade to black, which loads the Game scene. The
 * other buttons load Credits or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CHomeScreenManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void StartGame()
    {
        CAudioManager.instance.FadeOutSound("Intro Melo", 2f, Mathf.SmoothStep);

         CAudioManager.instance.Play("Efecto Intro",false,playOneShot: true);
        
        CLevelHandler.Inst.FadeToBlack(2, InBlackFromStart);
    }
    void InBlackFromStart()
    {
        SceneManager.LoadScene("Game");
        Destroy(gameObject);
    }
    public void OpenCredits()
    {
        SceneManager.LoadScene("Credits");
    }
    public void Quit()
    {
        Application.Quit();
    }
   
}
