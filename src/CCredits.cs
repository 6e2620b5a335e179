/*
 * Switches the menu between its normal view and the credits view by toggling two lists of objects
 * and crossfading between the Intro Melo and Creditos tracks over 2 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCredits : MonoBehaviour
{
    public List<GameObject> thingsToHIde;
    public List<GameObject> thingsToShow;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ShowCredits()
    {
        CAudioManager.instance.FadeOutSound("Intro Melo", 2, Mathf.SmoothStep);
        // FadeInSound only raises the volume, so Creditos must already be playing, for example
        // started muted, for this to be heard.
        CAudioManager.instance.FadeInSound("Creditos", 2f, Mathf.SmoothStep);
       
        foreach (GameObject thing in thingsToHIde)
        {
            thing.SetActive(false);
        }
        foreach (GameObject thing in thingsToShow)
        {
            thing.SetActive(true);
        }
    }
    public void HideCredits()
    {
        // Intro Melo was faded out by FadeOutSound, which leaves it playing at volume 0, so fading
        // it back in works.
        CAudioManager.instance.FadeOutSound("Creditos", 2f, Mathf.SmoothStep);
         CAudioManager.instance.FadeInSound("Intro Melo", 2f, Mathf.SmoothStep);
       
        foreach (GameObject thing in thingsToHIde)
        {
            thing.SetActive(true);
        }
        foreach (GameObject thing in thingsToShow)
        {
            thing.SetActive(false);
        }
    }
}
