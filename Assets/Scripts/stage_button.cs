/*
 * Sets up one button on the stage selection screen from the stage number written in its Text. A
 * stage is open when it is stage 1 or when the previous stage's PlayerPrefs key equals 1. Open
 * buttons show digit sprites from BN and, if cleared, the clear marker. Locked buttons show the
 * lock, a black background and digit sprites from BkN. Clicking an open button stores the number
 * in stage.stage_N and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class stage_button : MonoBehaviour {
    public Text text;
    public GameObject clear;
    public GameObject L, S;
	public Sprite black ;
	public Sprite BS;
	public Sprite[] BN;
	public Sprite[] BkN;

	public GameObject N1,N2,N3,N4,N5;


    // Use this for initialization
    void Start ()
    {
        if (PlayerPrefs.GetInt("stage" + (int.Parse(text.text) - 1)) == 1 || text.text == "1")
        {
			if (PlayerPrefs.GetInt ("stage" + text.text) == 1) {
				clear.gameObject.SetActive(true);
			} else {
				clear.gameObject.SetActive(false);
			}
			
			L.gameObject.SetActive (false);
			int num = int.Parse (text.text);
			// Digits are set right to left: for 125, N5 gets BN[5], then num is 12 and N1 gets
			// BN[2], then num is 1 and N4 gets BN[1]. Two-digit numbers use N3 and N2, and a
			// single digit uses N1 alone.
			if (num / 100 >= 1) {
				N5.SetActive (true);
				N5.GetComponent<Image>().sprite = BN [num % 10];
				num = num / 10;
				N1.SetActive(true);
				N1.GetComponent<Image>().sprite = BN [num % 10];
				num = num / 10;
				N4.SetActive(true);
				N4.GetComponent<Image>().sprite = BN [num];
			} else if (num / 10 >= 1) {
				N3.SetActive (true);
				N3.GetComponent<Image>().sprite = BN [num % 10];
				num = num / 10;
				N2.SetActive(true);
				N2.GetComponent<Image>().sprite = BN [num];
			} else {
				N1.SetActive (true);
				N1.GetComponent<Image>().sprite = BN [num];
			}

        }
        else
        {
            clear.gameObject.SetActive(false);
			L.gameObject.SetActive (true);

			gameObject.GetComponent<Image> ().sprite = black;
			S.GetComponent<Image>().sprite = BS;

			int num = int.Parse (text.text);
			if (num / 100 >= 1) {
				N5.SetActive (true);
				N5.GetComponent<Image>().sprite = BkN [num % 10];
				num = num / 10;
				N1.SetActive(true);
				N1.GetComponent<Image>().sprite = BkN [num % 10];
				num = num / 10;
				N4.SetActive(true);
				N4.GetComponent<Image>().sprite = BkN [num];
			} else if (num / 10 >= 1) {
				N3.SetActive (true);
				N3.GetComponent<Image>().sprite = BkN [num % 10];
				num = num / 10;
				N2.SetActive(true);
				N2.GetComponent<Image>().sprite = BkN [num];
			} else {
				N1.SetActive (true);
				N1.GetComponent<Image>().sprite = BkN [num];
			}
        }
    }



    public void onclick()
    {
        if (PlayerPrefs.GetInt("stage" + (int.Parse(text.text) - 1)) == 1 || text.text == "1")
        {
			FindObjectOfType<audio>().play("button");
            stage.stage_N = int.Parse(text.text);
            SceneManager.LoadScene("game");
        }
    }
		

}
