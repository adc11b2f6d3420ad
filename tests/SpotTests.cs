/*
 * Plays the Judges Tower spot and steps through frames. It checks how the rounds advance, how many
 * jumpers a forced random roll sends, and how the Space key cuts short the intro and the closing
 * summary. Spot counters, Manager.spots and the MultiRun banner are read between frames to follow
 * progress.
 */
using UnityEngine;
using Xunit;

public class SpotTests : GameTest
{
    [Fact]
    public void ASpotPlayedWithoutShootingEndsBackAtTheSpotSelection()
    {
        Start();
        Spot spot = PlaySpot("Judges Tower");
        int jumpers = 0;
        // Jumpers are counted through the debug log sink, so the total can be matched against the
        // misses the spot records.
        Debug.sink = line => { if (line.Contains("Ski Jumper set off")) jumpers++; };
        // The 400 second unscaled-time bound stops the loop if the spot never ends.
        while (Manager.spots.GetCurrentSpot() != null && Time.unscaledTime < 400f)
        {
            Program.Frame();
            // Whenever the clear banner shows, the last of the three rounds must have been
            // reached.
            if (Find<UnityEngine.UI.Text>("MenuCanvas/MultiRun").text == "SPOT CLEAR !")
                Assert.Equal("Round: 3/3", Find<UnityEngine.UI.Text>("MenuCanvas/Objectives/Round_label").text);
        }

        Assert.Null(Manager.spots.GetCurrentSpot());
        Assert.Equal(3, spot.currentRound);
        // Every jumper landed, and each landing counted as a miss.
        Assert.Equal(jumpers, spot.missedCount);
        Assert.Equal(0, spot.hitCount);
        Assert.Equal("Menu_SpotSelection", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(Manager.shooter.gameObject.activeSelf);
        Assert.True(Cursor.visible);
        Assert.Equal("music_menu", GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>().clip.name);
    }

    [Theory]
    [InlineData(0.2f, 2, "DOUBLE RUN !")]
    [InlineData(0.1f, 3, "TRIPLE RUN !")]
    [InlineData(0.02f, 4, "QUADRUPLE RUN !")]
    [InlineData(0.15f, 1, "")]
    public void TheRollPicksTheNumberOfJumpers(float roll, int jumpers, string banner)
    {
        Start();
        Spot spot = PlaySpot("Judges Tower");
        Run("wait 1");
        // The queued value feeds the next random draw, so NextRound picks a known jumper count.
        // For example, 0.15 gives one jumper and no banner.
        Random.forcedValues.Enqueue(roll);
        spot.NextRound();
        Assert.Equal(2, spot.currentRound);
        // An empty expected banner skips reading the label, and the empty string is compared with
        // itself.
        Assert.Equal(banner, banner == "" ? "" : Find<UnityEngine.UI.Text>("MenuCanvas/MultiRun").text);
        int missedBefore = spot.missedCount;
        while (spot.currentRound == 2) Program.Frame();
        Assert.Equal(jumpers, spot.missedCount - missedBefore);
    }

    [Fact]
    public void TheSkipKeyEndsTheSummary()
    {
        Start();
        Spot spot = PlaySpot("Judges Tower");
        // Setting the round to the last stage jumps straight to the end of the spot.
        spot.currentRound = spot.stages;
        while (Find<UnityEngine.UI.Text>("MenuCanvas/MultiRun").text != "SPOT CLEAR !") Program.Frame();
        Run("wait 1");
        Assert.Same(spot, Manager.spots.GetCurrentSpot());

        // The spot is still current one second into the summary, so leaving it here is caused by
        // the key.
        Run("key Space", "wait 0.1");
        Assert.Null(Manager.spots.GetCurrentSpot());
        Assert.Equal("Menu_SpotSelection", Manager.menuManager.GetCurrentScreen().name);
    }

    [Fact]
    public void TheSkipKeyEndsTheIntroAndStartsTheJumper()
    {
        Start();
        Spot spot = PlaySpot("Judges Tower");
        Jumper jumper = Find<Jumper>("Jumper");
        Assert.True(jumper.mPreparing);
        Run("wait 1", "key Space", "wait 1");

        Assert.False(jumper.mPreparing);
        Assert.True(Manager.shooter.mActive);
        Assert.Equal(GameObject.Find("Shooter/WorldPos").transform, Manager.camera.transform.parent);
    }
}
