/*
 * Drives the game scene: it builds the current stage, handles the navigation and reset buttons,
 * and undoes placed puzzles. The current stage number lives in the static stage_N, which
 * stage_button sets before the scene loads. changeStage reads stage_N to pick a board holder, then
 * either clones the stage prefab or rebuilds the stage from the JSON data held by the main_menu on
 * the Mgr object, as main_menu.load chooses. puzzlesHolder is a stack of placed puzzles that undo
 * pops from the end. The static hint, undo and reset counters are logged and zeroed when the
 * player leaves or clears a stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

public class stage : MonoBehaviour {

	/// <summary>
	/// 1-based stage number; stage_button sets it before the game scene loads, and skip, previous
	/// and next step it.
	/// </summary>
	public static int stage_N;
	public static int type;

	/// <summary>
	/// Acts as a stack with the newest placed puzzle last; stagehint adds to it and undo removes
	/// from it. Being static, it outlives the scene, so Start and changeStage clear it.
	/// </summary>
	public static List<GameObject> puzzlesHolder= new List<GameObject>();

	public static int reset_times=0;
	public static int undo_times=0;
	public static int hint_times=0;

	public Text txt;
	/// <summary>
	/// Current stage instance under the holder; the navigation methods destroy it before
	/// changeStage builds the next one.
	/// </summary>
	GameObject instan;
	public GameObject clear_img;
	public GameObject hintB;

	public StageInfoRes stageInfoRes;
	ServerInfoRes serverInfoRes;

	public GameObject holder4;
	public GameObject holder3;
	public GameObject holder6;
	public GameObject preB;
	public GameObject skipB;

	/// <summary>
	/// Board frame for the current stage type, replaced on every changeStage through
	/// destroy_holder.
	/// </summary>
	GameObject holder;

	public static bool udo=false;

	//for load from json
	GameObject loadpuzzle;
	GameObject loadcube;
	public GameObject sta;
	public GameObject puz;
	/// <summary>
	/// Cube prefabs per shape, indexed by the puzzle's position in the stage, so each array needs
	/// at least as many entries as the largest stage has puzzles.
	/// </summary>
	public GameObject[] squ;
	public GameObject[] tri;
	public GameObject[] tri2;
	public GameObject[] hex;

	// Use this for initialization
	void Start ()
    {
		// A GameObject named Mgr with a main_menu component must exist in this scene; otherwise
		// Find returns null and this line throws.
		serverInfoRes=GameObject.Find("Mgr").GetComponent<main_menu>().serverInfoRes;
		udo=false;
        changeStage();
        puzzlesHolder.Clear();
	}
		


	public void home(){
		FindObjectOfType<audio>().play("button");
		FindObjectOfType<audio>().stop("clear");
		// Only a stage with no PlayerPrefs key of its own logs a quit together with its counters.
		if(!PlayerPrefs.HasKey("stage"+stage_N))
		{
			Singleton<FlurryMgr>.I.LogEvent ("quit", "stage", stage_N.ToString() );
			Singleton<FlurryMgr>.I.LogEvent ("hint times", "stage" + stage_N.ToString() , hint_times.ToString() );
			Singleton<FlurryMgr>.I.LogEvent ("undo times", "stage" + stage_N.ToString() , undo_times.ToString() );
			Singleton<FlurryMgr>.I.LogEvent ("reset time", "stage" + stage_N.ToString() , reset_times.ToString() );
		}
		hint_times = 0;
		reset_times = 0;
		undo_times = 0;
		SceneManager.LoadScene("home");
	}

	/// <summary>
	/// Unlike next, skip logs nothing and leaves the counters as they are, so they carry into the
	/// following stage.
	/// </summary>
	public void skip(){
		FindObjectOfType<audio>().play("button");
		Destroy(instan);
		stage_N++;
		changeStage();
	}

	public void previous(){
		FindObjectOfType<audio>().play("button");
		Destroy(instan);
		stage_N--;
		changeStage();
	}

	/// <summary>
	/// Logs the clear and the three counters before zeroing them and moving on.
	/// </summary>
	public void next(){
		FindObjectOfType<audio>().play("button");
		Destroy(instan);
		Singleton<FlurryMgr>.I.LogEvent ("clear", "stage", stage_N.ToString() );
		Singleton<FlurryMgr>.I.LogEvent ("hint times", "stage" + stage_N.ToString() , hint_times.ToString() );
		Singleton<FlurryMgr>.I.LogEvent ("undo times", "stage" + stage_N.ToString() , undo_times.ToString() );
		Singleton<FlurryMgr>.I.LogEvent ("reset time", "stage" + stage_N.ToString() , reset_times.ToString() );
		hint_times = 0;
		reset_times = 0;
		undo_times = 0;
		stage_N++;
		changeStage();
	}

	public void reset(){
		FindObjectOfType<audio>().play("button");
		// Rebuilds the current stage from scratch; changeStage empties puzzlesHolder in both
		// branches, so the list is empty when the check below runs.
		Destroy(instan);
		changeStage();
		if(puzzlesHolder.Count==0){
			reset_times++;
		}
	}

	public void undo()
	{
		if (puzzlesHolder.Count > 0) {
			udo = true;
			FindObjectOfType<audio> ().play ("button");
			puzzlesHolder [puzzlesHolder.Count - 1].SetActive (true);
			// Only the last character of the puzzle's name is used: for "puzzle3" it is '3', char
			// code 51, minus 48 gives 3, which clears hint flag index 2.
			int num = puzzlesHolder [puzzlesHolder.Count - 1].name [puzzlesHolder [puzzlesHolder.Count - 1].name.Length - 1];
			num = num - 48;
			stagehint.puzzles [num - 1] = false;
			// The "undo" message and the pop from puzzlesHolder run in undo2 about 0.01 s later;
			// until then this puzzle stays last in the list.
			Invoke ("undo2", 0.01f);
			undo_times++;
		} else {
			FindObjectOfType<audio>().play("error");
		}
	}

	void undo2(){
		puzzlesHolder [puzzlesHolder.Count - 1].SendMessage ("undo");
		puzzlesHolder.RemoveAt (puzzlesHolder.Count - 1);
	}

	void changeStage()
    {
		preB.SetActive (stage_N > 1);
		skipB.SetActive (stage_N < stageInfoRes.stage.Length);
        if (!main_menu.load)
        {
			// Non-load branch: the holder comes from the prefab's type, and the stage is a clone
			// of its prefab.
			Debug.Log ("not load");
			destroy_holder ();
			instan_holder ();
			stage_num_img.instance.change_stage_num ();
            // Both branches index the prefab list with stage_N - 1, so stage_N has to stay between
            // 1 and the number of prefabs. preB and skipB are shown only where they lead to a stage.
            instan = stageInfoRes.stage[stage_N - 1];
            type = stageInfoRes.stage[stage_N - 1].GetComponent<stagehint>().type;
			// A value of 1 under "stage" plus the number marks the stage cleared and shows the
			// clear image.
			if (PlayerPrefs.GetInt ("stage" + stage_N) == 1) {
				clear_img.SetActive (true);
			} else {
				clear_img.SetActive (false);
			}
            // SetParent with false keeps the given values as local ones, so (0, -4, 0) ends up
            // relative to the holder's first child, which must exist.
            instan = Instantiate(instan, new Vector3(0, -4, 0), new Quaternion(0, 0, 0, 0));
			instan.transform.SetParent (holder.transform.GetChild (0), false);
            instan.name="stage";
            puzzlesHolder.Clear();
        }else if(main_menu.load){
			// Load branch: the holder type comes from the JSON entry, but type and the clear flag
			// still come from the prefab list, so both lists must cover this stage number.
			Debug.Log ("load");
			destroy_holder ();
			instan_holder_jsonloaded ();
			stage_num_img.instance.change_stage_num ();
			type = stageInfoRes.stage[stage_N - 1].GetComponent<stagehint>().type;
			instan = stageInfoRes.stage[stage_N - 1];
			if (PlayerPrefs.GetInt ("stage" + stage_N) == 1) {
				clear_img.SetActive (true);
			} else {
				clear_img.SetActive (false);
			}
			// sta is a bare stage object; its hint positions and puzzles are filled in from
			// serverInfo[stage_N - 1] below.
			instan = Instantiate (sta, new Vector3 (0, -4, 0), new Quaternion (0, 0, 0, 0));
			instan.transform.SetParent (holder.transform.GetChild (0), false);
			instan.GetComponent<stagehint> ().pos = new Vector2[serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverStageHintDetail.Length];
			instan.name = "stage";
			for (int stageHintCount = 0; stageHintCount < serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverStageHintDetail.Length; stageHintCount++) {
				instan.GetComponent<stagehint> ().pos [stageHintCount] = new Vector2 (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverStageHintDetail [stageHintCount].posX,
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverStageHintDetail [stageHintCount].posY);
			}
			for (int puzzleCount = 0; puzzleCount < serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail.Length; puzzleCount++)
			{
				// Each puzzle is created from puz and parented to the stage before its local
				// transform and BoxCollider2D are set from the JSON.
				loadpuzzle = Instantiate (puz);
				loadpuzzle.transform.SetParent (instan.transform, false);
				loadpuzzle.transform.localPosition = new Vector3 (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].posX, 
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].posY,
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].posZ);
				loadpuzzle.transform.localScale = new Vector3(serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].sizeX ,
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].sizeY , 
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].sizeZ);

				loadpuzzle.GetComponent<BoxCollider2D> ().offset = new Vector2 (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].colliderOffsetX,
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].colliderOffsetY);
				loadpuzzle.GetComponent<BoxCollider2D> ().size = new Vector2 (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].colliderSizeX,
					serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].colliderSizeY);
				
				// Names are 1-based ("puzzle1", "puzzle2", ...); undo and stagehint find puzzles
				// and their hint slots by this number.
				loadpuzzle.name = "puzzle" + (puzzleCount + 1);
				for (int cubeCount = 0; cubeCount < serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail[puzzleCount].serverCubeDetail.Length; cubeCount++)
				{
					// The cube prefab follows the stage type: 3 picks tri, or tri2 turned 180
					// degrees when rotateZ is 180; 4 picks squ; 6 picks hex.
					switch (serverInfoRes.serverInfo [stage_N - 1].type) {
					case 3:
						if (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].serverCubeDetail [cubeCount].rotateZ == 180) {
							loadcube = Instantiate (tri2 [puzzleCount]);
							loadcube.transform.localEulerAngles = new Vector3 (0, 0, 180);
						} else {
							loadcube = Instantiate (tri [puzzleCount]);
						}
						break;
					case 4:
						loadcube = Instantiate (squ[puzzleCount]);
						break;
					case 6:
						loadcube = Instantiate (hex[puzzleCount]);
						break;
					}
					loadcube.transform.SetParent (loadpuzzle.transform, false);
					loadcube.transform.localPosition = new Vector3 (serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].serverCubeDetail [cubeCount].posX,
						serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].serverCubeDetail [cubeCount].posY,
						serverInfoRes.serverInfo [stage_N - 1].serverStageDetail.serverPuzzleDetail [puzzleCount].serverCubeDetail [cubeCount].posZ);
	
				}
				// Scale is set to 0.5, 0.5, 1 after the cubes are parented, replacing the size
				// read from JSON above.
				loadpuzzle.transform.localScale=new Vector3(0.5f,0.5f,1f);
			}
			puzzlesHolder.Clear();
		}
    }

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the old holder still exists while the new
	/// one is created.
	/// </summary>
	void destroy_holder(){
		if(holder){
			Destroy (holder);
		}
	}

	/// <summary>
	/// Type 3 holders sit at y 250 scaled 220, and types 4 and 6 at y 369 and 330 scaled 180.
	/// SetParent with false keeps local values, so setting the scale before or after parenting
	/// gives the same result. Other types create no holder.
	/// </summary>
	void instan_holder(){
		switch (stageInfoRes.stage [stage_N-1].GetComponent<stagehint> ().type) {
		case 3:
			holder = Instantiate (holder3, new Vector3(0, 250, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.localScale = new Vector3 (220f,220f, 1f);
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			break;
		case 4:
			holder = Instantiate (holder4, new Vector3(0, 369, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			holder.transform.localScale = new Vector3 (180f,180f, 1f);
			break;
		case 6:
			holder = Instantiate (holder6, new Vector3(0, 330, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			holder.transform.localScale = new Vector3 (180f,180f, 1f);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Same layout table as instan_holder, but keyed by the JSON entry's type rather than the
	/// prefab's.
	/// </summary>
	void instan_holder_jsonloaded(){
		switch (serverInfoRes.serverInfo [stage_N - 1].type) {
		case 3:
			holder = Instantiate (holder3, new Vector3(0, 250, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.localScale = new Vector3 (220f,220f, 1f);
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			break;
		case 4:
			holder = Instantiate (holder4, new Vector3(0, 369, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			holder.transform.localScale = new Vector3 (180f,180f, 1f);
			break;
		case 6:
			holder = Instantiate (holder6, new Vector3(0, 330, 0), new Quaternion(0, 0, 0, 0));
			holder.transform.SetParent (GameObject.Find ("Canvas").transform,false);
			holder.transform.localScale = new Vector3 (180f,180f, 1f);
			break;
		default:
			break;
		}
	}
}
