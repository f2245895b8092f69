/// <summary>
/// Serializable classes that JsonUtility fills from stage JSON: a response with a version, an
/// amount and a list of entries, each holding hint positions and puzzle pieces whose own arrays
/// list cube positions and a Z rotation.
/// </summary>
[System.Serializable]
public class ServerInfoRes
{
    public int stageVersion;
    public int amount;

    /// <summary>
    /// main_menu sizes its copied detail array from this list's Count, not from amount.
    /// </summary>
    public System.Collections.Generic.List<ServerInfo> serverInfo;
}

[System.Serializable]
public class ServerInfo
{
    /// <summary>
    /// main_menu does not carry type over when it copies entries into a StageInfoRes.
    /// </summary>
    public int type;
    public ServerStageDetail serverStageDetail;
}

[System.Serializable]
public class ServerStageDetail
{
    public ServerStageHintDetail[] serverStageHintDetail;
    public ServerPuzzleDetail[] serverPuzzleDetail;
}

[System.Serializable]
public class ServerStageHintDetail
{
    public float posX;
    public float posY;
}

[System.Serializable]
public class ServerPuzzleDetail
{
    public float posX;
    public float posY;
    public float posZ;
    public float sizeX;
    public float sizeY;
    public float sizeZ;
    public float colliderOffsetX;
    public float colliderOffsetY;
    public float colliderSizeX;
    public float colliderSizeY;
    public ServerCubeDetail[] serverCubeDetail;
}

[System.Serializable]
public class ServerCubeDetail
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotateZ;
}
