/*
 * Checks that audio prints play and stop lines for the named clips in call order. It also checks
 * that Singleton<FlurryMgr>.I keeps one live instance through opening a stage, and that its events
 * print as Flurry lines.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Sounds and analytics.
/// </summary>
public class service_tests
{
    [Fact]
    public void Audio_plays_and_stops_the_sound_named()
    {
        host.Begin();
        audio sounds = Object.FindObjectOfType<audio>();
        sounds.play("pick");
        sounds.stop("clear");
        Assert.Contains("play pick\nstop clear\n", host.Output);
    }

    [Fact]
    public void One_FlurryMgr_is_made_on_first_use_kept_across_scene_loads_and_hands_events_on()
    {
        host.Begin();
        Singleton<FlurryMgr>.I.LogEvent("quit", "stage", "1");
        FlurryMgr first = Singleton<FlurryMgr>.I;
        host.Play("click stage1");
        Assert.True(first);
        Assert.Same(first, Singleton<FlurryMgr>.I);
        Assert.Contains("Flurry quit {stage: 1}", host.Output);
    }
}
