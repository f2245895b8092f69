/*
 * Plays stage 1 with pointer lines through host. It checks the board with host.Cells, where each
 * piece sits with host.Where, and sounds by the play lines printed to host.Output. Output grows
 * through a test, so each Contains only shows that the sound has played by then.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Dragging pieces onto the board, clearing, undo and hint.
/// </summary>
public class piece_tests
{
    /// <summary>
    /// Press points on puzzle1 and puzzle2 in the tray, which Where reports at 270,609 and 810,609
    /// at scale 0.5.
    /// </summary>
    const string top = "press 270 609", bottom = "press 810 609";

    [Fact]
    public void A_piece_dropped_over_free_cells_is_placed_else_it_goes_back()
    {
        host.Begin();
        host.Play("click stage1", top, "move 540 1419");
        // A held piece follows the pointer and shows at scale 1.
        Assert.Equal("puzzle1 Untagged 540,1419 1", host.Where(host.Find("puzzle1")));
        host.Play("wait 1", "release");
        // Dropped over free cells, the piece object goes away, the first two cells read fill, and
        // stage.puzzlesHolder records it.
        Assert.Null(host.Find("puzzle1"));
        Assert.Equal("fill fill slot slot", host.Cells());
        Assert.Equal("puzzle1", stage.puzzlesHolder[0].name);
        Assert.Contains("play pick", host.Output);
        Assert.Contains("play place", host.Output);

        // At 360,1239 puzzle2 does not fit, and at 540,1419 its cells are already filled; both
        // times it returns to the tray and the board is unchanged.
        host.Play(bottom, "move 360 1239", "wait 1", "release");
        Assert.Equal("puzzle2 Untagged 810,609 0.5", host.Where(host.Find("puzzle2")));
        Assert.Contains("play error", host.Output);
        host.Play(bottom, "move 540 1419", "wait 1", "release");
        Assert.Equal("puzzle2 Untagged 810,609 0.5", host.Where(host.Find("puzzle2")));
        Assert.Contains("play back", host.Output);
        Assert.Equal("fill fill slot slot", host.Cells());
    }

    [Fact]
    public void Filling_the_last_cell_clears_the_stage_and_unlocks_the_next()
    {
        host.Begin();
        host.Play("click stage1", top, "move 540 1419", "release");
        Assert.Null(host.Find("clear_img"));
        host.Play(bottom, "move 540 1239", "release");
        Assert.Equal(1, PlayerPrefs.GetInt("stage1"));
        Assert.Contains("play clear", host.Output);
        Assert.NotNull(host.Find("clear_img"));
        host.Play("click home");
        Assert.False(host.Find("stage2").transform.parent.GetComponent<stage_button>().L.activeSelf);
    }

    [Fact]
    public void Undo_brings_the_last_piece_back_and_frees_its_cells()
    {
        host.Begin();
        host.Play("click stage1", "click undo");
        // The undo with nothing placed plays error and is not counted: after it and one real undo,
        // undo_times is 1.
        Assert.Contains("play error", host.Output);
        host.Play(top, "move 540 1419", "release", "click undo", "wait 5");
        Assert.Equal("puzzle1 Untagged 270,609 0.5", host.Where(host.Find("puzzle1")));
        Assert.Equal(("slot slot slot slot", 1), (host.Cells(), stage.undo_times));
        Assert.Empty(stage.puzzlesHolder);
        host.Play(top, "move 540 1239", "release");
        Assert.Equal("slot slot fill fill", host.Cells());
    }

    [Fact]
    public void Hint_sends_a_misplaced_piece_back_then_places_the_last_unplaced_one()
    {
        host.Begin();
        // puzzle1, dropped on the lower cells, is the misplaced piece that the first hint sends
        // back while it places puzzle2 there.
        host.Play("click stage1", top, "move 540 1239", "release", "click hint", "wait 120");
        Assert.Equal("puzzle1 Untagged 270,609 0.5", host.Where(host.Find("puzzle1")));
        Assert.Null(host.Find("puzzle2"));
        Assert.Equal(("slot slot fill fill", 1), (host.Cells(), stage.hint_times));
        host.Play("click hint", "wait 120");
        Assert.Equal("fill fill fill fill", host.Cells());
        Assert.Equal(1, PlayerPrefs.GetInt("stage1"));
    }
}
