/*
 * Holds a serialized array of stage prefab references on a GameObject.
 */
using UnityEngine;

public class StageContainer : MonoBehaviour {

	public GameObject[] stage;

}
