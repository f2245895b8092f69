/*
 * Shows the start button only until it is first pressed; after that the static SB flag makes later
 * loads of this scene start the logo and stage-button animations at once.
 */
using UnityEngine;

public class mian_ani : MonoBehaviour
{
    public static bool SB = true;
    public GameObject logo;
    public GameObject stage_buttons;
    public GameObject start_b;

    void Start()
    {
        if (SB == true)
        {
            start_b.SetActive(true);
        }
        else
        {
            start_b.SetActive(false);
            logo.GetComponent<Animator>().SetBool("start", true);
            stage_buttons.GetComponent<Animator>().SetBool("start", true);
        }
    }

    public void start_button()
    {
        logo.GetComponent<Animator>().SetBool("start", true);
        stage_buttons.GetComponent<Animator>().SetBool("start", true);
        start_b.SetActive(false);
        SB = false;
    }
}
