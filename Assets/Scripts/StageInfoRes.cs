/*
 * Stores the stage prefabs as an asset and turns them into a JSON file. ExportJson walks each
 * prefab's stagehint component, its direct children (puzzles) and their children (cubes). It
 * copies positions, scales, collider boxes and, for type 3 stages, cube Z rotation into a
 * ServerInfoRes tree. JsonUtility serializes the tree, which is written as UTF-8 to
 * StageInfoRes.json. The parameterless overload, reachable from the Inspector context menu, writes
 * into Application.persistentDataPath.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;

[CreateAssetMenu(fileName = "New StageInfoRes", menuName = "New Res/StageInfoRes")]
public class StageInfoRes : ScriptableObject {

	/// <summary>
	/// Stage prefabs in play order: entry i is stage number i + 1 for stage.cs, and this order is
	/// also the order of serverInfo in the export.
	/// </summary>
	public GameObject[] stage;

	public ServerStageDetail[] serverStageDetail;

	[ContextMenu("Export json")]
	public void ExportJson()
	{
		ExportJson(null);
	}

	/// <summary>
	/// path names a folder, not a file, and the file name is appended to it in both cases; passing
	/// null picks the persistent data folder.
	/// </summary>
	public void ExportJson(string path)
	{
		string fileName = "StageInfoRes.json";
		string exportPath = path == null ? Application.persistentDataPath + "/" + fileName : path + "/" + fileName;
		if (string.IsNullOrEmpty(exportPath))
		{
			return;
		}

		ServerInfoRes serverInfoRes = new ServerInfoRes();
		serverInfoRes.stageVersion = 3;
		// amount mirrors the prefab count; one ServerInfo is built per prefab and appended in the
		// same order at the end of each pass.
		serverInfoRes.amount = stage.Length;
		serverInfoRes.serverInfo = new List<ServerInfo>();
		for (int stageCount = 0; stageCount < stage.Length; stageCount++) {
			ServerInfo serverInfo = new ServerInfo ();
			serverInfo.type = stage [stageCount].GetComponent<stagehint> ().type;
			ServerStageDetail serverStageDetail = new ServerStageDetail ();
			serverInfo.serverStageDetail = serverStageDetail;
			// Every prefab needs a stagehint component; the length of its pos array fixes how many
			// hint entries are written.
			serverStageDetail.serverStageHintDetail = new ServerStageHintDetail[stage[stageCount].GetComponent<stagehint>().pos.Length];
			serverStageDetail.serverPuzzleDetail = new ServerPuzzleDetail[stage [stageCount].GetComponentsInChildren<puzzle_holder> ().Length];
			for (int posCount = 0; posCount < stage [stageCount].GetComponent<stagehint> ().pos.Length; posCount++) {
				ServerStageHintDetail serverStageHintDetail = new ServerStageHintDetail ();
				serverStageDetail.serverStageHintDetail [posCount] = serverStageHintDetail;
				serverStageHintDetail.posX = stage [stageCount].GetComponent<stagehint> ().pos [posCount].x;
				serverStageHintDetail.posY = stage [stageCount].GetComponent<stagehint> ().pos [posCount].y;
			}
			for (int childCount = 0; childCount < stage [stageCount].transform.childCount; childCount++) {
				ServerPuzzleDetail serverPuzzleDetail = new ServerPuzzleDetail ();
				serverStageDetail.serverPuzzleDetail [childCount] = serverPuzzleDetail;
				// Local values are read, matching how stage.cs later assigns localPosition and
				// localScale when it rebuilds a stage from this data.
				serverPuzzleDetail.posX = stage [stageCount].transform.GetChild (childCount).transform.localPosition.x;
				serverPuzzleDetail.posY = stage [stageCount].transform.GetChild (childCount).transform.localPosition.y;
				serverPuzzleDetail.posZ = stage [stageCount].transform.GetChild (childCount).transform.localPosition.z;

				serverPuzzleDetail.sizeX = stage [stageCount].transform.GetChild (childCount).transform.localScale.x;
				serverPuzzleDetail.sizeY = stage [stageCount].transform.GetChild (childCount).transform.localScale.y;
				serverPuzzleDetail.sizeZ = stage [stageCount].transform.GetChild (childCount).transform.localScale.z;

				// Each puzzle child needs a BoxCollider2D; its offset and size are stored as two
				// pairs of floats.
				serverPuzzleDetail.colliderOffsetX = stage [stageCount].transform.GetChild (childCount).GetComponent<BoxCollider2D> ().offset.x;
				serverPuzzleDetail.colliderOffsetY = stage [stageCount].transform.GetChild (childCount).GetComponent<BoxCollider2D> ().offset.y;

				serverPuzzleDetail.colliderSizeX = stage [stageCount].transform.GetChild (childCount).GetComponent<BoxCollider2D> ().size.x;
				serverPuzzleDetail.colliderSizeY = stage [stageCount].transform.GetChild (childCount).GetComponent<BoxCollider2D> ().size.y;
					
				serverPuzzleDetail.serverCubeDetail = new ServerCubeDetail[stage[stageCount].transform.GetChild(childCount).transform.childCount];
				for (int cubeDetailCount = 0; cubeDetailCount < stage [stageCount].transform.GetChild (childCount).transform.childCount; cubeDetailCount++) {
					ServerCubeDetail serverCubeDetail = new ServerCubeDetail ();
					serverPuzzleDetail.serverCubeDetail [cubeDetailCount] = serverCubeDetail;
					serverCubeDetail.posX = stage [stageCount].transform.GetChild (childCount).transform.GetChild(cubeDetailCount).transform.localPosition.x;
					serverCubeDetail.posY = stage [stageCount].transform.GetChild (childCount).transform.GetChild(cubeDetailCount).transform.localPosition.y;
					serverCubeDetail.posZ = stage [stageCount].transform.GetChild (childCount).transform.GetChild(cubeDetailCount).transform.localPosition.z;
					// Only type 3 stages record rotateZ, and other types keep the default. The
					// loader reads the field only for type 3, where 180 selects the flipped
					// triangle prefab.
					if (stage [stageCount].GetComponent<stagehint>().type == 3) {
						serverCubeDetail.rotateZ = stage [stageCount].transform.GetChild (childCount).transform.GetChild(cubeDetailCount).transform.localEulerAngles.z;
					}
				}

			}
				
			serverInfoRes.serverInfo.Add (serverInfo);
		}

		// Passing true gives indented JSON; File.WriteAllText overwrites any existing file at the
		// path.
		string json = JsonUtility.ToJson(serverInfoRes, true);
		File.WriteAllText(exportPath, json, new UTF8Encoding ());
	}
}
