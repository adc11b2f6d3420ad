/*
 * Walks the main menu, the spot selection screen and the logo screen by calling their handlers
 * through click commands and checking what the scene then shows. One test saves mission progress
 * on a spot with SaveProgress and restarts, so the spot description must show that saved progress.
 * Starting a spot must bring up the shooter, the weapon, a jumper and the ambience, and hide the
 * cursor.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void SpotSelectionShowsASpotsDetailsAndStartsIt()
    {
        Start();
        Mission head = Manager.spots.GetSpotByName("Judges Tower").GetMissionByID(0);
        // One head hit is recorded and saved, then Start reloads the game so the progress is read
        // back from storage.
        head.mMissionProgress.mCurrentHitPartTimes = 1;
        Manager.spots.GetSpotByName("Judges Tower").SaveProgress();
        Start();

        Run("click MenuCanvas/Menu_Main OnStartGamePressed", "wait 0.5");
        Assert.Null(GameObject.Find("MenuCanvas/Menu_Main"));
        Spot tower = Manager.spots.GetSpotByName("Judges Tower");
        Transform button = GameObject.Find("MenuCanvas/Menu_SpotSelection/SpotButtons/Judges Tower").transform;
        // Placed in Update; the floating camera drifts a little after it.
        Assert.InRange(Vector3.Distance(Manager.camera.WorldToScreenPoint(tower.transform.position), button.position), 0f, 2f);

        Run("click MenuCanvas/Menu_SpotSelection OnPointerEnterSpot \"Judges Tower\"");
        string look = Program.Look();
        // The shown distance is the distance from the jump trigger to the spot, cut to whole
        // metres by the int cast.
        int distance = (int)Vector3.Distance(Scene.JumpTrigger, tower.transform.position);
        Assert.Contains("SpotDesc/Distance: Distance: " + distance + "M", look);
        Assert.Contains("SpotDesc/Kill bonus: Kill Bonus: 100$", look);
        // One goal of five: two head hits, two hits in a row, one distance.
        Assert.Contains("SpotDesc/Progress: Progress 20%", look);
        // Hovering a spot enlarges its button to a scale of 1.2.
        Assert.Equal(new Vector3(1.2f, 1.2f, 1f), button.localScale);

        Run("click MenuCanvas/Menu_SpotSelection OnPointerExitSpot");
        Assert.DoesNotContain("SpotDesc/Name", Program.Look());
        Run("click MenuCanvas/Menu_SpotSelection OnBackButtonPressed", "wait 0.5");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);

        // Forest is selected before Judges Tower, and Forest is the spot that starts, so only the
        // first selection takes effect.
        Run("click MenuCanvas/Menu_Main OnStartGamePressed", "wait 0.5",
            "click MenuCanvas/Menu_SpotSelection OnSpotSelected Forest",
            "click MenuCanvas/Menu_SpotSelection OnSpotSelected \"Judges Tower\"", "wait 1");

        Spot forest = Manager.spots.GetCurrentSpot();
        Assert.Equal("Forest", forest.name);
        Assert.Equal(1, forest.currentRound);
        Assert.True(Manager.shooter.gameObject.activeSelf);
        // The shooter stands at the spot's position.
        Assert.Equal(forest.transform.position, Manager.shooter.MWorldPos.position);
        Assert.NotNull(GameObject.Find("Shooter/Body/Arms/ArmsMove/Weapon/Armature.001/weapon/hunting_rifle(Clone)"));
        Assert.NotNull(GameObject.Find("Jumper"));
        Assert.False(Cursor.visible);
        Assert.True(GameObject.Find("Manager/AudioManager/ambience_wind_stereo_loop").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void LogoFadesInHoldsFadesOutAndAnyKeySkipsIt()
    {
        Start();
        // The logo reaches full alpha by 2 s with its own music, and the screen is gone by 8 s.
        Manager.menuManager.SetScreen("Menu_Logo");
        Run("wait 2");
        Assert.Equal(1f, Find<UnityEngine.UI.Image>("MenuCanvas/Menu_Logo/logo").color.a);
        Assert.Equal("music_logo", GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>().clip.name);
        Run("wait 6");
        Assert.Null(GameObject.Find("MenuCanvas/Menu_Logo"));

        Manager.menuManager.SetScreen("Menu_Logo");
        // A key press, here Space, ends the logo early.
        Run("wait 0.5", "key Space", "wait 0.5");
        Assert.Null(GameObject.Find("MenuCanvas/Menu_Logo"));
    }
}
