/*
 * Title-menu controller that builds numbered stage buttons and, in the background, decides which
 * stage data to use. The first instance to wake claims the static main slot, starts GetServerJson
 * and keeps its GameObject across scene loads; a later copy returns early and skips both. Start
 * lays out one button per entry of stageInfoRes.stage. GetServerJson downloads stage JSON with an
 * eight-second limit, compares versions against a copy saved in persistentDataPath and
 * GameConfig.STAGE_VERSION, and may replace stageInfoRes with a ScriptableObject built from the
 * chosen data and set the static load flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class main_menu : MonoBehaviour//メインメニュー(title画面)
{
    /// <summary>
    /// Prefab cloned once per stage; it needs a Text component on child 0 and a second child at
    /// index 1, which gets renamed.
    /// </summary>
    public GameObject stageButton;
    public GameObject[] stages;
    /// <summary>
    /// Start counts stages from this asset, and GetServerJson may later swap in a newly built
    /// instance.
    /// </summary>
    public StageInfoRes stageInfoRes;
    public ServerInfoRes serverInfoRes;

    /// <summary>
    /// Clones in creation order, so buttons[i] belongs to stage i + 1.
    /// </summary>
    List<GameObject> buttons = new List<GameObject>();

    /// <summary>
    /// Set only in Start, so a stageInfoRes replaced later by GetServerJson does not change this
    /// count.
    /// </summary>
    public static int stageLength;
    private bool isLoaded;

    /// <summary>
    /// Becomes true when the request succeeds, or offline when the saved file is newer than
    /// GameConfig.STAGE_VERSION; Awake clears it.
    /// </summary>
    public static bool load;
    /// <summary>
    /// First main_menu GameObject to wake; because it is static and kept by DontDestroyOnLoad, it
    /// outlives the scene and stops later copies from repeating this setup.
    /// </summary>
    static public GameObject main;

    void Awake()
    {
        // Only the first instance goes on; a later copy, for example when the menu scene loads
        // again, returns here but is not destroyed, so its Start still builds buttons.
        if (main == null)
        {
            main = this.gameObject;
        }
        else return;
        // StartCoroutine runs GetServerJson up to its first yield before returning, so the request
        // already exists when load is cleared below.
        StartCoroutine(GetServerJson(GameConfig.URL));
        load = false;
        // Keeps this object, and with it the running coroutine, alive when another scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()//ステージボタン生成
    {
        stageLength = stageInfoRes.stage.Length;
        for (int i = 0; i < stageLength; i++)
        {
            // Labels are one-based: i = 0 gives the text "1" and a child named "stage1".
            int n = i + 1;
            buttons.Add(Instantiate(stageButton));
            // Content is looked up by name on every pass and must be active; false keeps the
            // clone's local layout values instead of preserving its world position.
            buttons[i].transform.SetParent(GameObject.Find("Content").transform, false);
            buttons[i].transform.GetChild(0).GetComponent<Text>().text = n.ToString();
            buttons[i].transform.GetChild(1).gameObject.name = "stage" + n;
        }
    }

    /// <summary>
    /// Chooses the stage data in three cases: request succeeded and server version above the
    /// baseline (save the text and build from it), request succeeded but not newer (build from the
    /// saved file if there is one), request failed (build from the saved file only if it is newer
    /// than GameConfig.STAGE_VERSION). When no case builds, stageInfoRes keeps its current asset.
    /// </summary>
    private IEnumerator GetServerJson(string url)
    {
        // The request starts here; the loop below polls it once per frame, which lets it give up
        // after eight seconds.
        WWW www = new WWW(url);
        bool wwwError = false;

        // タイムアウト判定
        var endTime = Time.realtimeSinceStartup + 8f;
        while (!www.isDone)
        {
            // realtimeSinceStartup ignores Time.timeScale, so the limit holds even while the game
            // is paused.
            if (Time.realtimeSinceStartup > endTime)
            {
                wwwError = true;
                break;
            }

            // Waits one frame between checks.
            yield return null;
        }

        // エラー確認
        wwwError |= www.error != null;
        // Baseline version: GameConfig.STAGE_VERSION, replaced by the saved file's version
        // whenever that file exists, even if the saved one is lower.
        int stageVersion = GameConfig.STAGE_VERSION;
        // FromJsonOverwrite keeps any field that the JSON leaves out, so the server text read
        // below is layered over the saved file's values rather than replacing the whole object.
        serverInfoRes = new ServerInfoRes();
        if (File.Exists(Application.persistentDataPath + "/StageInfoRes.json"))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.persistentDataPath + "/StageInfoRes.json"), serverInfoRes);
            stageVersion = serverInfoRes.stageVersion;
        }
        Debug.Log("game" + GameConfig.STAGE_VERSION);
        if (!wwwError)
        {
            Debug.Log("load www = true");
            // Any successful response sets load, whether or not newer stage data gets built.
            load = true;
            var urlText = www.text;
            // urlText is kept so that the exact server text, not a re-serialised object, is what
            // gets written to disk.
            JsonUtility.FromJsonOverwrite(urlText, serverInfoRes);
            Debug.Log("server" + serverInfoRes.stageVersion);
            // Strictly greater only: saved 3 and server 5 rebuild and resave, while saved 5 and
            // server 5 fall to the else branch and reuse the file.
            if (serverInfoRes.stageVersion > stageVersion)
            {
                Debug.Log("load www2 = true");
                // new UTF8Encoding() writes no byte-order mark; the next run reads this file back
                // as its baseline.
                File.WriteAllText(Application.persistentDataPath + "/StageInfoRes.json", urlText, new System.Text.UTF8Encoding());
                // An in-memory ScriptableObject; assigning it replaces the reference in
                // stageInfoRes and leaves the asset assigned in the Inspector unchanged.
                var stage = ScriptableObject.CreateInstance<StageInfoRes>();
                // amount only sets the array length; every entry stays null, and amount need not
                // match serverInfo.Count.
                stage.stage = new GameObject[serverInfoRes.amount];

                // Every pass assigns a fresh detail to its own entry of stage.serverStageDetail.
                stage.serverStageDetail = new ServerStageDetail[serverInfoRes.serverInfo.Count];
                // Every hint, puzzle and cube field is copied into new objects, so the built stage
                // shares no nested objects with serverInfoRes.
                for (int i = 0; i < serverInfoRes.serverInfo.Count; i++)
                {
                    var serverStageDetail = new ServerStageDetail();
                    stage.serverStageDetail[i] = serverStageDetail;
                    serverStageDetail.serverStageHintDetail = new ServerStageHintDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail.Length];
                    serverStageDetail.serverPuzzleDetail = new ServerPuzzleDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail.Length];

                    for (int g = 0; g < serverStageDetail.serverStageHintDetail.Length; g++)
                    {
                        var serverStageHintDetail = new ServerStageHintDetail();
                        serverStageDetail.serverStageHintDetail[g] = serverStageHintDetail;
                        serverStageHintDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posX;
                        serverStageHintDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posY;
                    }

                    for (int p = 0; p < serverStageDetail.serverPuzzleDetail.Length; p++)
                    {
                        var serverPuzzleDetail = new ServerPuzzleDetail();
                        serverStageDetail.serverPuzzleDetail[p] = serverPuzzleDetail;
                        serverPuzzleDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posX;
                        serverPuzzleDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posY;
                        serverPuzzleDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posZ;
                        serverPuzzleDetail.sizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeX;
                        serverPuzzleDetail.sizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeY;
                        serverPuzzleDetail.sizeZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeZ;
                        serverPuzzleDetail.colliderOffsetX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetX;
                        serverPuzzleDetail.colliderOffsetY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetY;
                        serverPuzzleDetail.colliderSizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeX;
                        serverPuzzleDetail.colliderSizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeY;
                        // Written through the array slot, which holds the same object as
                        // serverPuzzleDetail above.
                        serverStageDetail.serverPuzzleDetail[p].serverCubeDetail = new ServerCubeDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length];
                        // The cube count comes from the source puzzle, so an empty cube array
                        // yields an empty array here.
                        for (int h = 0; h < serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length; h++)
                        {
                            var serverCubeDetail = new ServerCubeDetail();
                            serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h] = serverCubeDetail;
                            serverCubeDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posX;
                            serverCubeDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posY;
                            serverCubeDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posZ;
                            serverCubeDetail.rotateZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].rotateZ;
                        }

                    }
                }
                // This assignment is the only way the new data takes effect; Start has already
                // run, so the buttons and stageLength stay as they were.
                stageInfoRes = stage;
            }
            else
            {
                // Server not newer: the saved file is used if present, even when its version is
                // below GameConfig.STAGE_VERSION, unlike the offline path.
                if (File.Exists(Application.persistentDataPath + "/StageInfoRes.json"))
                {
                    Debug.Log("load file = true");
                    // load is already true from the successful request.
                    load = true;
                    urlText = File.ReadAllText(Application.persistentDataPath + "/StageInfoRes.json");
                    // Reads the file over the object that now holds the server data, so the file's
                    // values win wherever the file has them.
                    JsonUtility.FromJsonOverwrite(urlText, serverInfoRes);
                    var stage = ScriptableObject.CreateInstance<StageInfoRes>();
                    stage.stage = new GameObject[serverInfoRes.amount];

                    // Same copy as the branch above; a field added to these classes must be copied
                    // in all three branches.
                    stage.serverStageDetail = new ServerStageDetail[serverInfoRes.serverInfo.Count];
                    for (int i = 0; i < serverInfoRes.serverInfo.Count; i++)
                    {
                        var serverStageDetail = new ServerStageDetail();
                        stage.serverStageDetail[i] = serverStageDetail;
                        serverStageDetail.serverStageHintDetail = new ServerStageHintDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail.Length];
                        serverStageDetail.serverPuzzleDetail = new ServerPuzzleDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail.Length];

                        for (int g = 0; g < serverStageDetail.serverStageHintDetail.Length; g++)
                        {
                            var serverStageHintDetail = new ServerStageHintDetail();
                            serverStageDetail.serverStageHintDetail[g] = serverStageHintDetail;
                            serverStageHintDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posX;
                            serverStageHintDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posY;
                        }

                        for (int p = 0; p < serverStageDetail.serverPuzzleDetail.Length; p++)
                        {
                            var serverPuzzleDetail = new ServerPuzzleDetail();
                            serverStageDetail.serverPuzzleDetail[p] = serverPuzzleDetail;
                            serverPuzzleDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posX;
                            serverPuzzleDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posY;
                            serverPuzzleDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posZ;
                            serverPuzzleDetail.sizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeX;
                            serverPuzzleDetail.sizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeY;
                            serverPuzzleDetail.sizeZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeZ;
                            serverPuzzleDetail.colliderOffsetX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetX;
                            serverPuzzleDetail.colliderOffsetY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetY;
                            serverPuzzleDetail.colliderSizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeX;
                            serverPuzzleDetail.colliderSizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeY;
                            serverStageDetail.serverPuzzleDetail[p].serverCubeDetail = new ServerCubeDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length];
                            for (int h = 0; h < serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length; h++)
                            {
                                var serverCubeDetail = new ServerCubeDetail();
                                serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h] = serverCubeDetail;
                                serverCubeDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posX;
                                serverCubeDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posY;
                                serverCubeDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posZ;
                                serverCubeDetail.rotateZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].rotateZ;
                            }

                        }
                    }
                    stageInfoRes = stage;
                }
            }
        }
        else
        {
            // Offline path: the saved file is used when it is newer than the stage prefabs built in.
            if (File.Exists(Application.persistentDataPath + "/StageInfoRes.json"))
            {
                Debug.Log("load file & version");
                JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.persistentDataPath + "/StageInfoRes.json"), serverInfoRes);
                // Strict comparison: with no newer saved data, stageInfoRes keeps its current
                // asset and load is not set.
                if (serverInfoRes.stageVersion > GameConfig.STAGE_VERSION)
                {
                    load = true;
                    var stage = ScriptableObject.CreateInstance<StageInfoRes>();
                    // amount again sets only the length of an all-null array.
                    stage.stage = new GameObject[serverInfoRes.amount];

                    stage.serverStageDetail = new ServerStageDetail[serverInfoRes.serverInfo.Count];
                    for (int i = 0; i < serverInfoRes.serverInfo.Count; i++)
                    {
                        var serverStageDetail = new ServerStageDetail();
                        stage.serverStageDetail[i] = serverStageDetail;
                        serverStageDetail.serverStageHintDetail = new ServerStageHintDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail.Length];
                        serverStageDetail.serverPuzzleDetail = new ServerPuzzleDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail.Length];

                        for (int g = 0; g < serverStageDetail.serverStageHintDetail.Length; g++)
                        {
                            var serverStageHintDetail = new ServerStageHintDetail();
                            serverStageDetail.serverStageHintDetail[g] = serverStageHintDetail;
                            serverStageHintDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posX;
                            serverStageHintDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverStageHintDetail[g].posY;
                        }

                        for (int p = 0; p < serverStageDetail.serverPuzzleDetail.Length; p++)
                        {
                            var serverPuzzleDetail = new ServerPuzzleDetail();
                            serverStageDetail.serverPuzzleDetail[p] = serverPuzzleDetail;
                            serverPuzzleDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posX;
                            serverPuzzleDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posY;
                            serverPuzzleDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].posZ;
                            serverPuzzleDetail.sizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeX;
                            serverPuzzleDetail.sizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeY;
                            serverPuzzleDetail.sizeZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].sizeZ;
                            serverPuzzleDetail.colliderOffsetX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetX;
                            serverPuzzleDetail.colliderOffsetY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderOffsetY;
                            serverPuzzleDetail.colliderSizeX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeX;
                            serverPuzzleDetail.colliderSizeY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].colliderSizeY;
                            serverStageDetail.serverPuzzleDetail[p].serverCubeDetail = new ServerCubeDetail[serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length];
                            for (int h = 0; h < serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail.Length; h++)
                            {
                                var serverCubeDetail = new ServerCubeDetail();
                                serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h] = serverCubeDetail;
                                serverCubeDetail.posX = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posX;
                                serverCubeDetail.posY = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posY;
                                serverCubeDetail.posZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].posZ;
                                serverCubeDetail.rotateZ = serverInfoRes.serverInfo[i].serverStageDetail.serverPuzzleDetail[p].serverCubeDetail[h].rotateZ;
                            }

                        }
                    }
                    stageInfoRes = stage;
                }
            }
        }
        // Reached on every path, including a timeout.
        www.Dispose();
        isLoaded = true;
    }
}
