/*
 * Checks the options screen reached through the in-game menu: key binding, audio, mouse and video
 * settings, and the OK, Apply, Cancel and Use default actions. Controls are driven by path with
 * set and click commands. A change shows at once on live values such as volumes and quality
 * levels, while Manager.options holds the stored values, which OK and Apply write and Start reads
 * back. The tests check where stored, live and displayed values must agree and where they must
 * differ.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : GameTest
{
    const string Options = "MenuCanvas/Options";
    /// <summary>
    /// Row of the fire key in the key list; its Text 2 child shows the bound key.
    /// </summary>
    const string FireLine = Options + "/Sec_Keyboard/KeysList/Mask/List/key_fire";

    void OpenOptions()
    {
        // Escape brings up the in-game menu, and its options button opens the options screen.
        Run("key Escape", "wait 0.3", "click MenuCanvas/InGameMenu OnOptionsPressed", "wait 0.5");
    }

    [Fact]
    public void ChangedSettingsAreAppliedSavedAndUsedAfterARestart()
    {
        Start();
        OpenOptions();
        // The game stays paused while options are open.
        Assert.Equal(0f, Time.timeScale);
        // Selecting the fire row and starting a rebind makes the next key, F, the new binding.
        Run("click " + FireLine + " OnClick", "click " + Options + " OnChangeKey", "key F");
        Run("click " + Options + " OnSectionClicked 2", "set " + Options + "/Sec_Audio/Slider_music 0.3");
        // The music volume follows the slider at once.
        Assert.Equal(0.3f, GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>().volume);
        Run("click " + Options + " OnSectionClicked 3", "set " + Options + "/Sec_Video/basic/quality_slider 0");
        Assert.Equal("Low", Find<Text>(Options + "/Sec_Video/basic/quality_label").text);
        // Quality slider 0 is labelled Low and sets quality level 0.
        Assert.Equal(0, QualitySettings.level);
        // On the advanced page, pixel light slider 5 gives a count and a label of 6, one above the
        // slider value.
        Run("click " + Options + " ToAdvanced", "wait 0.1", "set " + Options + "/Sec_Video/advanced/pxl_slider 5");
        Assert.Equal(6, QualitySettings.pixelLightCount);
        Assert.Equal("6", Find<Text>(Options + "/Sec_Video/advanced/pxl_label").text);
        // The basic page is set back to quality 0 with vsync off before OK.
        Run("click " + Options + " ToBasic", "set " + Options + "/Sec_Video/basic/quality_slider 0", "set " + Options + "/Sec_Video/basic/vs_toggle false");
        Run("click " + Options + " OnOK", "wait 0.5");
        Assert.Null(GameObject.Find(Options));
        // A key binding is stored as the KeyCode's integer written as a string.
        Assert.Equal(((int)KeyCode.F).ToString(), Manager.options.GetValue("key_fire"));
        Assert.Equal(0, QualitySettings.vSyncCount);

        Start();
        Assert.Equal(KeyCode.F, Manager.options.GetKeyBinding("key_fire"));
        Assert.Equal(0, QualitySettings.level);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Run("wait 1.1");
        // After the restart the stored music volume is back within a second, compared to 3 decimal
        // places.
        Assert.Equal(0.3f, GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>().volume, 3);

        // The new binding fires the weapon in play; the old one no longer does.
        PlaySpot("Forest");
        // Mouse0, the default fire key, no longer fires once F is bound.
        Run("key Space", "wait 1.5", "hold Mouse1", "wait 0.3", "key Mouse0");
        Assert.DoesNotContain("fire", Find<Animator>("Shooter/Body/Arms/ArmsMove/Weapon").triggers);
        Run("key F");
        Assert.Contains("fire", Find<Animator>("Shooter/Body/Arms/ArmsMove/Weapon").triggers);
    }

    [Fact]
    public void TheAdvancedPageIsKeptAcrossARestart()
    {
        Start();
        OpenOptions();
        Run("click " + Options + " OnSectionClicked 3", "click " + Options + " ToAdvanced", "wait 0.1",
            "set " + Options + "/Sec_Video/advanced/pxl_slider 5", "click " + Options + " OnOK", "wait 0.5");
        // A texture quality value written straight into the stored options and saved applies as
        // masterTextureLimit 1 at the next Start.
        Manager.options.SetValue("video_tex_qual", "1");
        Manager.options.Save();

        Start();
        Assert.Equal(6, QualitySettings.pixelLightCount);
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        OpenOptions();
        Run("click " + Options + " OnSectionClicked 3", "click " + Options + " ToAdvanced", "wait 0.1");
        // The advanced page opens showing the saved pixel light count and leaves the live count at
        // 6.
        Assert.Equal("6", Find<Text>(Options + "/Sec_Video/advanced/pxl_label").text);
        Assert.Equal(6, QualitySettings.pixelLightCount);
    }

    [Fact]
    public void ChangingAKeyTakesTheNextKeyPressed()
    {
        Start();
        OpenOptions();
        Run("click " + FireLine + " OnClick", "click " + Options + " OnChangeKey");
        // The cursor stays locked while a key is awaited and is unlocked once one is taken.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Run("wait 0.5", "key Mouse2");

        Assert.Equal("Mouse2", Find<Text>(FireLine + "/Text 2").text);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // The new key is only shown on the row; key_fire still stores Mouse0 until Apply.
        Assert.Equal(((int)KeyCode.Mouse0).ToString(), Manager.options.GetValue("key_fire"));
        Run("click " + Options + " OnApply");
        Assert.Equal(((int)KeyCode.Mouse2).ToString(), Manager.options.GetValue("key_fire"));
        Run("click " + Options + " OnUseDefault");
        // Use default puts Mouse0 back on the row.
        Assert.Equal("Mouse0", Find<Text>(FireLine + "/Text 2").text);
    }

    [Fact]
    public void TheSensitivityInputIsClampedAndFallsBackToTheSlider()
    {
        Start();
        OpenOptions();
        Run("click " + Options + " OnSectionClicked 1", "set " + Options + "/Sec_Mouse/InputField 25");
        // An input of 25 is clamped to 10 and shown with one decimal, 0.2 is raised to the slider
        // minimum of 1, and text that is not a number is replaced by the slider's value.
        Assert.Equal("10.0", Find<InputField>(Options + "/Sec_Mouse/InputField").text);
        Assert.Equal(10f, Find<Slider>(Options + "/Sec_Mouse/Slider").value);
        Run("set " + Options + "/Sec_Mouse/InputField 0.2");
        Assert.Equal(1f, Find<Slider>(Options + "/Sec_Mouse/Slider").value);
        Run("set " + Options + "/Sec_Mouse/InputField fast");
        Assert.Equal("1.0", Find<InputField>(Options + "/Sec_Mouse/InputField").text);
    }

    [Fact]
    public void CancelPutsTheControlsAndTheLiveVolumesBackAndKeepsTheStoredValues()
    {
        Start();
        OpenOptions();
        Run("click " + Options + " OnSectionClicked 2", "set " + Options + "/Sec_Audio/Slider_music 0.1", "set " + Options + "/Sec_Audio/Slider_fx 0.2");
        AudioSource music = GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>();
        AudioSource click = GameObject.Find("Manager/AudioManager/click").GetComponent<AudioSource>();
        Assert.Equal(0.1f, music.volume);
        Run("click " + Options + " OnSectionClicked 1");
        Assert.Equal(0.2f, click.volume);
        // The sensitivity field shows the stored value 5 with one decimal.
        Assert.Equal("5.0", Find<InputField>(Options + "/Sec_Mouse/InputField").text);
        Run("set " + Options + "/Sec_Mouse/Slider 9", "set " + Options + "/Sec_Mouse/Toggle true");
        Run("click " + Options + " OnSectionClicked 3", "set " + Options + "/Sec_Video/basic/wind_toggle true");
        // Cancel closes the screen and puts the volumes back to 0.8 and 1; the stored mouse and
        // window values keep their old text, also after a restart.
        Run("click " + Options + " OnCancel", "wait 0.5");

        Assert.Null(GameObject.Find(Options));
        Assert.Equal(0.8f, music.volume);
        Assert.Equal(1f, click.volume);
        Assert.Equal("5", Manager.options.GetValue("mouse_sensivity"));
        Assert.Equal("False", Manager.options.GetValue("mouse_invert"));
        Start();
        Assert.Equal("5", Manager.options.GetValue("mouse_sensivity"));
        Assert.Equal("false", Manager.options.GetValue("video_windowed"));
    }

    [Fact]
    public void AnotherMonitorReloadsTheTogglesFromTheStoredValues()
    {
        Start();
        // Two displays give the monitor list a second entry; the array is set back to one display
        // at the end.
        Display.displays = new Display[] { new Display(), new Display() };
        OpenOptions();
        Run("click " + Options + " OnSectionClicked 3", "set " + Options + "/Sec_Video/basic/wind_toggle true",
            "set " + Options + "/Sec_Video/basic/vs_toggle false");
        // Choosing monitor 1 reloads both toggles from the stored values, dropping the unsaved
        // changes, and keeps the choice under UnitySelectMonitor.
        Run("set " + Options + "/Sec_Video/basic/monitor_list 1");

        Assert.False(Find<Toggle>(Options + "/Sec_Video/basic/wind_toggle").isOn);
        Assert.True(Find<Toggle>(Options + "/Sec_Video/basic/vs_toggle").isOn);
        Assert.Equal(1, PlayerPrefs.GetInt("UnitySelectMonitor"));
        Display.displays = new Display[] { new Display() };
    }

    [Fact]
    public void TheInGameMenuPausesAndQuitLeavesTheSpot()
    {
        Start();
        PlaySpot("Forest");
        Run("key Space", "wait 1.5", "key Escape", "wait 0.3");
        // Escape pauses with a time scale of 0 and shows the menu and the cursor; a second Escape
        // resumes and hides the menu.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, Find<CanvasGroup>("MenuCanvas/InGameMenu").alpha);
        Assert.True(Cursor.visible);
        Run("key Escape", "wait 0.3");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, Find<CanvasGroup>("MenuCanvas/InGameMenu").alpha);

        // Quitting removes the spot, its jumper and the shooter, opens spot selection and swaps
        // the wind ambience for the menu music.
        Run("key Escape", "wait 0.3", "click MenuCanvas/InGameMenu OnQuitPressed", "wait 0.5");
        Assert.Null(Manager.spots.GetCurrentSpot());
        Assert.Null(GameObject.Find("Jumper"));
        Assert.False(Manager.shooter.gameObject.activeSelf);
        Assert.Equal("Menu_SpotSelection", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(GameObject.Find("Manager/AudioManager/ambience_wind_stereo_loop").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("music_menu", GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>().clip.name);
    }
}
