/*
 * Checks the title screen. It covers which stage data main_menu takes from the served file, the
 * saved file and the prefabs, the locked and cleared look of the stage buttons, the first-visit
 * start button, opening stages, and reset data.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The title screen.
/// </summary>
public class title_tests
{
    [Fact]
    public void A_server_file_newer_than_the_saved_one_is_saved_and_used()
    {
        string file = host.Exported();
        // The saved copy is edited to version 2 while the server offers version 3, so the served
        // text replaces it and its hints are used.
        host.Begin(host.Serve(file), file.Replace("\"stageVersion\": 3", "\"stageVersion\": 2"));
        main_menu menu = host.Loaded();
        Assert.True(main_menu.load);
        Assert.Equal(file, File.ReadAllText(host.SavedFile));
        Assert.Equal(new[] { 4.5f, 4f, 4f }, menu.stageInfoRes.serverStageDetail.Select(d => d.serverStageHintDetail[0].posY));
    }

    [Fact]
    public void Otherwise_a_saved_file_newer_than_the_prefabs_is_used()
    {
        string file = host.Exported();
        // The server offers the same version 3 with every posX 0.0 changed to 9.0; serverInfoRes
        // still reads 0 and the saved file is left as it was.
        host.Begin(host.Serve(file.Replace("\"posX\": 0.0", "\"posX\": 9.0")), file);
        main_menu menu = host.Loaded();
        Assert.Equal(0, menu.serverInfoRes.serverInfo[0].serverStageDetail.serverStageHintDetail[0].posX);
        Assert.Equal(0.5f, menu.stageInfoRes.serverStageDetail[0].serverPuzzleDetail[0].sizeX);
        Assert.True(main_menu.load);
        Assert.Equal(file, File.ReadAllText(host.SavedFile));

        // With no server listening, a saved version 3 sets load, while a saved version 2 or no
        // saved file leaves it false; export writes version 3.
        host.Begin(saved: file);
        host.Loaded();
        Assert.True(main_menu.load);

        host.Begin(saved: file.Replace("\"stageVersion\": 3", "\"stageVersion\": 2"));
        host.Loaded();
        Assert.False(main_menu.load);

        host.Begin();
        host.Loaded();
        Assert.False(main_menu.load);
    }

    [Fact]
    public void One_button_a_stage_locked_until_the_stage_before_is_cleared()
    {
        host.Begin(cleared: 1);
        var buttons = host.Find("Content").GetComponentsInChildren<stage_button>();
        // With stage 1 cleared, stage 1 shows clear, stage 2 is open but not cleared, and stage 3
        // is locked with the black sprite and the k3 digit sprite.
        Assert.Equal(new[] { "1 stage1 True False blank 1", "2 stage2 False False blank 2", "3 stage3 False True black k3" },
            buttons.Select(b => string.Join(" ", b.text.text, b.transform.GetChild(1).name, b.clear.activeSelf, b.L.activeSelf,
                b.GetComponent<Image>().sprite.name, b.N1.GetComponent<Image>().sprite.name)));
    }

    [Fact]
    public void The_start_button_shows_on_the_first_visit_only()
    {
        // The start button goes away and the animators' start flags turn true on its click; both
        // stay that way after a stage visit and a return home.
        host.Begin();
        Assert.NotNull(host.Find("start_b"));
        Assert.False(host.Find("logo").GetComponent<Animator>().GetBool("start"));
        host.Play("click start_b");
        Assert.Null(host.Find("start_b"));
        Assert.True(host.Find("logo").GetComponent<Animator>().GetBool("start"));
        Assert.True(host.Find("stage_buttons").GetComponent<Animator>().GetBool("start"));

        host.Play("click stage1", "click home");
        Assert.Null(host.Find("start_b"));
        Assert.True(host.Find("logo").GetComponent<Animator>().GetBool("start"));
        Assert.True(host.Find("stage_buttons").GetComponent<Animator>().GetBool("start"));
    }

    [Fact]
    public void An_unlocked_stage_opens_the_game_and_a_locked_one_does_nothing()
    {
        host.Begin();
        // Stage 2 is locked when nothing is cleared, so clicking it opens no GameMgr.
        host.Play("click stage2");
        Assert.Null(host.Find("GameMgr"));
        host.Play("click stage1");
        Assert.NotNull(host.Find("GameMgr"));
        Assert.Equal(1, stage.stage_N);
    }

    [Fact]
    public void Reset_data_clears_every_saved_clear_and_reloads_the_title()
    {
        host.Begin(cleared: 2);
        host.Play("click reset_data");
        Assert.False(PlayerPrefs.HasKey("stage1") || PlayerPrefs.HasKey("stage2"));
        // The title is rebuilt, so stage 2's lock shows again.
        Assert.True(host.Find("stage2").transform.parent.GetComponent<stage_button>().L.activeSelf);
    }
}
