/*
 * Deletes every PlayerPrefs key, then loads the "home" scene.
 */
using UnityEngine;

public class resetdata : MonoBehaviour
{
    public void reset()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("home");
    }
}
