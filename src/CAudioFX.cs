/*
 * Plays a named sound through the shared CAudioManager when a Player-tagged collider enters this
 * trigger, and can stop it or fade it out when that collider leaves.
 */
using UnityEngine;

public class CAudioFX : MonoBehaviour
{
    public string audioName;
    public bool stopInmediatelyonExit;
    public bool stopFadeOutonExit;
    public float fadeOutTime;
    public bool playOneShot;
    public void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // Both branches pass the flag's own value, so playOneShot alone decides between a
            // one-shot and normal playback.
            if(playOneShot)
            {
                CAudioManager.instance.Play(audioName, playOneShot: true);
            }
            else
            {
                CAudioManager.instance.Play(audioName, playOneShot: false);
            }
        }
    }

  public void play()
    {
        CAudioManager.instance.Play(audioName, playOneShot: true);
    }

    public void OnTriggerExit(Collider other)
    {
        // When both exit flags are set, the immediate stop wins. When neither is set, the sound
        // keeps playing after the player leaves.
        if(other.CompareTag("Player") && stopInmediatelyonExit)
        {
            CAudioManager.instance.Stop(audioName);
        }

        else if(other.CompareTag("Player") && stopFadeOutonExit)
        {
            Debug.Log("Fadeout");
            CAudioManager.instance.FadeOutSound(audioName, fadeOutTime, Mathf.SmoothStep);
        }


    }
}
