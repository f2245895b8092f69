/*
 * Builds stages through host clicks and checks them through Board. It also checks the stage file
 * that export writes, a stage built from a served file, reset, and the navigation buttons along
 * with the counts they log as Flurry lines.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Building, resetting and leaving a stage, and the stage file.
/// </summary>
public class stage_tests
{
    /// <summary>
    /// The board, its scale, whether the stage sits in its counter and where, the first digit
    /// and whether the clear mark shows.
    /// </summary>
    static string Board()
    {
        Transform counter = host.Find("counter").transform, built = host.Find("stage").transform;
        // For stage 1 saved as cleared this reads "holder4(Clone) 180 True 0 -4 1 True": a holder4
        // clone at scale 180 holds counter, the stage sits inside counter at 0,-4, the first
        // digit's texture is named 1, and the clear mark shows.
        return string.Join(" ", counter.parent.name, counter.parent.localScale.x, built.parent == counter, built.localPosition.x, built.localPosition.y,
            host.Find("n_1").GetComponent<RawImage>().texture.name, host.Find("clear_img") != null);
    }

    [Fact]
    public void Each_board_type_is_built_from_its_prefab()
    {
        // Stages 1 and 2 are saved as cleared, so only stage 3's board lacks the clear mark; the
        // three stages use holder4, holder3 at scale 220, and holder6.
        host.Begin(cleared: 2);
        host.Play("click stage1");
        Assert.Equal("holder4(Clone) 180 True 0 -4 1 True", Board());
        host.Play("click skip");
        Assert.Equal("holder3(Clone) 220 True 0 -4 2 True", Board());
        host.Play("click skip");
        Assert.Equal("holder6(Clone) 180 True 0 -4 3 False", Board());
        // In the holder6 stage the tray row sits at y 570 rather than 609.
        Assert.Equal("puzzle2 Untagged 810,570 0.5", host.Where(host.Find("puzzle2")));
    }

    [Fact]
    public void A_stage_is_built_from_the_downloaded_file()
    {
        JObject file = JObject.Parse(host.Exported());
        // Stage 2's first hint x and first piece collider width are changed, so seeing 9 and 3
        // shows the stage came from the served file; nothing is cleared, so its clear mark is off.
        file["serverInfo"][1]["serverStageDetail"]["serverStageHintDetail"][0]["posX"] = 9;
        file["serverInfo"][1]["serverStageDetail"]["serverPuzzleDetail"][0]["colliderSizeX"] = 3;
        host.Begin(host.Serve(file.ToString()));
        host.Loaded();
        host.Play("click stage1", "click skip");
        Assert.Equal("holder3(Clone) 220 True 0 -4 2 False", Board());
        Assert.Equal(9, host.Find("stage").GetComponent<stagehint>().pos[0].x);
        GameObject piece = host.Find("puzzle1");
        Assert.Equal((-1.5f, 3f, 1f), (piece.transform.localPosition.x, piece.GetComponent<BoxCollider2D>().size.x, piece.GetComponent<BoxCollider2D>().size.y));
        Transform flipped = piece.transform.GetChild(1);
        // The piece's second triangle is the tri2 prefab turned 180 degrees, matching the rotateZ
        // values 0 and 180 that export writes.
        Assert.Equal(("tri(Clone)", "tri2(Clone)", 180f, 0.25f), (piece.transform.GetChild(0).name, flipped.name, flipped.localEulerAngles.z, flipped.localPosition.x));
    }

    [Fact]
    public void Reset_builds_the_stage_anew_and_is_counted()
    {
        host.Begin();
        host.Play("click stage1", "press 270 609", "move 540 1419", "release");
        Assert.Null(host.Find("puzzle1"));
        host.Play("click reset");
        Assert.Equal("puzzle1 Untagged 270,609 0.5", host.Where(host.Find("puzzle1")));
        Assert.Empty(stage.puzzlesHolder);
        Assert.Equal((1, "slot slot slot slot"), (stage.reset_times, host.Cells()));
    }

    [Fact]
    public void Navigation_moves_between_stages_and_logs_the_counts()
    {
        host.Begin(cleared: 1);
        // Previous on stage 1 stays on stage 1 and hides the button; three skips stop at stage 3
        // and hide skip; stage 2 shows both buttons.
        host.Play("click stage1", "click previous");
        Assert.Equal((1, false, "holder4(Clone) 180 True 0 -4 1 True"), (stage.stage_N, host.Find("previous") != null, Board()));
        host.Play("click skip", "click skip", "click skip");
        Assert.Equal((3, false), (stage.stage_N, host.Find("skip") != null));
        host.Play("click previous");
        Assert.Equal((2, true, true), (stage.stage_N, host.Find("previous") != null, host.Find("skip") != null));
        host.Play("click previous", "click reset", "click home");
        // Going home from stage 1 after a reset logs no quit line.
        Assert.DoesNotContain("Flurry quit", host.Output);
        host.Play("click stage1", "click next");
        Assert.Equal(2, stage.stage_N);
        // Next from the cleared stage 1 logs a clear line with its hint, undo and reset counts,
        // all 0, even though reset was clicked on stage 1 during the earlier visit.
        Assert.Contains("Flurry clear {stage: 1}\nFlurry hint times {stage1: 0}\nFlurry undo times {stage1: 0}\nFlurry reset time {stage1: 0}", host.Output);
        host.Play("click reset", "click home");
        // Going home from stage 2 after one reset logs a quit line with reset count 1.
        Assert.Contains("Flurry quit {stage: 2}\nFlurry hint times {stage2: 0}\nFlurry undo times {stage2: 0}\nFlurry reset time {stage2: 1}", host.Output);
        Assert.NotNull(host.Find("Content"));
    }

    [Fact]
    public void Export_writes_every_stage_prefab()
    {
        var res = new ServerInfoRes();
        JsonUtility.FromJsonOverwrite(host.Exported(), res);
        Assert.Equal((3, 3, 3), (res.stageVersion, res.amount, res.serverInfo.Count));
        // Types 4, 3 and 6 match the holder4, holder3 and holder6 boards built in the first test.
        Assert.Equal(new[] { 4, 3, 6 }, res.serverInfo.ConvertAll(s => s.type));
        ServerStageDetail first = res.serverInfo[0].serverStageDetail;
        Assert.Equal((0f, 4.5f, 3.5f), (first.serverStageHintDetail[0].posX, first.serverStageHintDetail[0].posY, first.serverStageHintDetail[1].posY));
        ServerPuzzleDetail piece = first.serverPuzzleDetail[1];
        Assert.Equal((1.5f, 0.5f, 2f, 1f), (piece.posX, piece.sizeX, piece.colliderSizeX, piece.colliderSizeY));
        Assert.Equal((-0.5f, 0.5f), (piece.serverCubeDetail[0].posX, piece.serverCubeDetail[1].posX));
        ServerCubeDetail[] triangles = res.serverInfo[1].serverStageDetail.serverPuzzleDetail[0].serverCubeDetail;
        Assert.Equal((0f, 180f), (triangles[0].rotateZ, triangles[1].rotateZ));
    }
}
