/*
 * Shows stage.stage_N as up to three digit images, with textures indexed by digit value. Awake
 * stores the component in the static instance, through which stage.changeStage calls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class stage_num_img : MonoBehaviour {

	public Texture[] textures;
	public GameObject n_1,n_2,n_3;

	public static stage_num_img instance;

	public void Awake(){
		instance = this;
	}

	public void change_stage_num(){
		int num = stage.stage_N;
		n_1.SetActive (false);
		n_2.SetActive (false);
		n_3.SetActive (false);
		// For 42, n_2 gets textures[2] and n_1 gets textures[4], while n_3 stays hidden.
		if (num / 100 >= 1) {
			n_3.SetActive (true);
			n_3.GetComponent<RawImage>().texture = textures [num % 10];
			num = num / 10;
			n_2.SetActive (true);
			n_2.GetComponent<RawImage>().texture = textures [num % 10];
			num = num / 10;
			n_1.SetActive (true);
			n_1.GetComponent<RawImage>().texture = textures [num];
		} else if (num / 10 >= 1) {
			n_2.SetActive (true);
			n_2.GetComponent<RawImage>().texture = textures [num % 10];
			num = num / 10;
			n_1.SetActive (true);
			n_1.GetComponent<RawImage>().texture = textures [num];
		} else {
			n_1.SetActive (true);
			n_1.GetComponent<RawImage>().texture = textures [num];
		}

	}

}
