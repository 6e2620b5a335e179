/*
 * Fades in the LostParam1 track over 3 seconds when the object starts, and can start every
 * registered sound at volume 0.
 */
using TMPro;
using UnityEngine;

public class CAudioEvents : MonoBehaviour
{
    void Start()
    {
        StartLostParam();
    }

    void Update()
    {
        
    }

     public void StartAllSoundsMuted()
    {
        foreach (Sound s in CAudioManager.instance.sounds)
        {
            CAudioManager.instance.Play(s.name, true);
        }
    }
    public void StartLostParam()
    {
        CAudioManager.instance.FadeIn("LostParam1", 3f, Mathf.SmoothStep);
    }
}
