/*
 * Keeps a placed flag for each puzzle and runs the hint that slides a puzzle to its target. On the
 * first Update it adds one false flag for each of puzzle1 to puzzle6 found in the scene, stopping
 * at the first gap. hintB first sends back any flagged puzzle lying more than 0.5 units from its
 * pos entry. It then flags the highest-numbered unplaced puzzle and starts moving it. Update moves
 * it at a constant speed and, on arrival, pushes it onto stage.puzzlesHolder. The static pressed
 * flag blocks another hint until 0.05 s after arrival.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class stagehint : MonoBehaviour {

	public static bool pressed;
	GameObject puzzle;
	public static List<bool> puzzles=new List<bool>();
	public Vector2[] pos;

	public int difficulty;
	public int overlap_3;
	public int overlap_5;
	public int puzzle_amount;

	Vector3 curPos;
	float px;
	float py;
	float startTime;
	float speed=5;
	float distanceThreshold=0.5f;
	Vector3 puzzlePos;
	public int type;

	bool load;

	// Use this for initialization
	void Start () {
		puzzles.Clear ();
		pressed = false; 
	}
	


	void hintB(){
		if (!pressed) {
			stage.hint_times++;
			for (int i = puzzles.Count - 1; i >= 0; i--) {
				if (puzzles [i]) {
					puzzle = stage.puzzlesHolder.Find (x => x.name.Contains ("puzzle" + (i + 1)));
					if (puzzle) {
						if (Vector2.Distance (pos[i], new Vector2(puzzle.transform.localPosition.x,puzzle.transform.localPosition.y))>distanceThreshold) 
						{
							puzzles [i] = false;
							puzzle.SetActive (true);
							puzzle.SendMessage ("undo");
							stage.puzzlesHolder.Remove (puzzle);
						}
					}
				}
			}
			puzzle = null;
			for (int i = puzzles.Count - 1; i >= 0; i--) {	
				if (!puzzles [i]) {
					puzzles [i] = true;
					puzzle = GameObject.Find ("puzzle" + (i + 1).ToString ());
					curPos = pos[i];
					curPos.z = -1;
					break;
				}
			}
			if (puzzle) {
				pressed = true;
				startTime = Time.time;
				puzzlePos = puzzle.transform.localPosition;
				puzzlePos = puzzlePos - new Vector3 (0, 0, 3);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (!load) {
			load = true;
			for (int i = 1; i < 7; i++) {
				if (GameObject.Find ("puzzle" + i.ToString()) != null) {
					puzzles.Add (false);
				} else {
					break;
				}
			}
		}
		if (puzzle) {
			puzzle.transform.localScale = new Vector3 (1f, 1f, 1f);
			// Lerp clamps at 1, so the end point is reached exactly; at speed 5, a 2-unit trip
			// takes 0.4 s.
			float fraction = (Time.time - startTime) * speed / Vector3.Distance (puzzlePos, curPos);
			puzzle.transform.localPosition = Vector3.Lerp (puzzlePos, curPos, fraction);
			if (puzzle.transform.localPosition == curPos) {
				puzzle.SendMessageUpwards("check");
				Invoke ("press", 0.05f);
				stage.puzzlesHolder.Add (puzzle);
				puzzle.SendMessage ("setactive");
				puzzle=null;
				FindObjectOfType<audio>().play("place");
			}
		}
	}

	void press(){
		pressed = false;
	}
}
