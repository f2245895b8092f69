/// <summary>
/// Where the stage file comes from, and the version of the stage prefabs built in.
/// </summary>
public static class GameConfig
{
    /// <summary>
    /// The stage server's file; on this machine, so that tests can point it at their own port.
    /// </summary>
    public static string URL = "http://localhost:8080/StageInfoRes.json";
    /// <summary>
    /// A stage file is used only when its stageVersion is higher than this.
    /// </summary>
    public const int STAGE_VERSION = 2;
}
