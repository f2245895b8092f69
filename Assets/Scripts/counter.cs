using UnityEngine;

/// <summary>
/// On the board's "counter" object: once no free board cell is left, the stage is cleared.
/// </summary>
public class counter : MonoBehaviour
{
    void check()
    {
        if (GameObject.FindGameObjectsWithTag("slot").Length == 0)
        {
            PlayerPrefs.SetInt("stage" + stage.stage_N, 1);
            FindObjectOfType<audio>().play("clear");
            FindObjectOfType<stage>().clear_img.SetActive(true);
        }
    }
}
