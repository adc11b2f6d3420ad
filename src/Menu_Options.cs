/*
 * Runs a draggable options window with four tabbed sections: keyboard bindings, mouse, audio and
 * video. Start finds every control by its child path, fills the controls from Manager.options,
 * then opens the keyboard tab. Controls can be edited freely: ApplySettings writes them back to
 * Manager.options, asks the video manager to apply them and saves, while OnCancel resets every
 * control from the stored values and closes the window. The monitor choice is the exception,
 * because it goes to PlayerPrefs at once, and mPreviousMonitor keeps the value that Cancel puts
 * back. The video handlers share mSliderChangeApply, which stops slider changes made by code from
 * applying settings for two frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Menu_Options:MonoBehaviour
{
	private Button[]	mTabs;
	private GameObject	mSectionKeyboard;
	private GameObject	mSectionMouse;
	private GameObject	mSectionAudio;
	private GameObject	mSectionVideo;
	/// <summary>
	/// Index into mTabs of the highlighted tab. A value of -1 means no tab is highlighted yet, and
	/// SelectSection checks for it before it clears the old highlight.
	/// </summary>
	private int			mSelectedTab = -1;

	private Slider		 mKeysSlider;
	private GameObject	 mKeyList;
	/// <summary>
	/// Height of one key row. The list moves by this amount for each slider step.
	/// </summary>
	private float		 mItemsGroupRowOffset = 33; // pixels
	/// <summary>
	/// Number of rows visible at once. Only rows beyond this count need scrolling.
	/// </summary>
	private int			 mMaxLinesInList = 11;
	
	private Slider		mMouseSensivitySlider;
	private InputField	mMouseSensivityInput;
	private Toggle		mMouseInvertToggle;
	
	private Slider		mFXVolumeSlider;
	private Slider		mMusicVolumeSlider;

	private Keyboard_Key_Line mSelectedLine;

	void Start()
	{
		mSectionKeyboard = transform.Find("Sec_Keyboard").gameObject;
		mSectionMouse = transform.Find("Sec_Mouse").gameObject;
		mSectionAudio = transform.Find("Sec_Audio").gameObject;
		mSectionVideo = transform.Find("Sec_Video").gameObject;
		
		mTabs = new Button[4];
		mTabs[0] = transform.Find("tabs/Keyboard_tab").GetComponent<Button>();
		mTabs[1] = transform.Find("tabs/Mouse_tab").GetComponent<Button>();
		mTabs[2] = transform.Find("tabs/Audio_tab").GetComponent<Button>();
		mTabs[3] = transform.Find("tabs/Video_tab").GetComponent<Button>();

		mKeyList = transform.Find("Sec_Keyboard/KeysList/Mask/List").gameObject;
		mKeysSlider = transform.Find("Sec_Keyboard/KeysList/Slider").GetComponent<Slider>();

		mMouseSensivitySlider = transform.Find("Sec_Mouse/Slider").GetComponent<Slider>();
		mMouseSensivityInput = transform.Find("Sec_Mouse/InputField").GetComponent<InputField>();
		mMouseInvertToggle = transform.Find("Sec_Mouse/Toggle").GetComponent<Toggle>();
		
		mFXVolumeSlider = transform.Find("Sec_Audio/Slider_fx").GetComponent<Slider>();
		mMusicVolumeSlider = transform.Find("Sec_Audio/Slider_music").GetComponent<Slider>();

		// init stuff
		mMouseSensivitySlider.minValue = 1;
		mMouseSensivitySlider.maxValue = 10;
		// Options are stored as strings, so each control's value is parsed back. A missing or
		// malformed value makes the parse throw.
		mMouseSensivitySlider.value = float.Parse(Manager.options.GetValue("mouse_sensivity"));
		mMouseInvertToggle.isOn = bool.Parse(Manager.options.GetValue("mouse_invert"));
		
		mFXVolumeSlider.value = float.Parse(Manager.options.GetValue("audio_fx_volume"));
		mMusicVolumeSlider.value = float.Parse(Manager.options.GetValue("audio_music_volume"));

		// One slider step for each row that does not fit. With 15 rows and 11 visible, the slider
		// runs from 0 to 4.
		int steps = GetScrollStepsCount();
		if(steps < 0) 
			steps = 0;
		mKeysSlider.maxValue = steps;
		mKeysSlider.value = 0;
		// The video controls are found and filled here, before SelectSection(0) uses the tabs and
		// sections found above.
		InitVideoOptions();

		SelectSection(0);
		name = "Options";
	}

	private void TranslateContent()
	{
		transform.FindChild("tabs/Keyboard_tab/Text").GetComponent<Text>().text = "KEYBOARD";
		transform.FindChild("tabs/Mouse_tab/Text").GetComponent<Text>().text = "MOUSE";
		transform.FindChild("tabs/Audio_tab/Text").GetComponent<Text>().text = "AUDIO";
		transform.FindChild("tabs/Video_tab/Text").GetComponent<Text>().text = "VIDEO";
		
		transform.FindChild("Button_Apply/Text").GetComponent<Text>().text = "APPLY";
		transform.FindChild("Button_Cancel/Text").GetComponent<Text>().text = "CANCEL";
		transform.FindChild("Button_OK/Text").GetComponent<Text>().text = "OK";

		transform.FindChild("Sec_Video/basic/monitor_name").GetComponent<Text>().text = "Display";
		transform.FindChild("Sec_Video/basic/res_name").GetComponent<Text>().text = "Resolution";
		transform.FindChild("Sec_Video/basic/vs_name").GetComponent<Text>().text = "Vertical Sync.";
		transform.FindChild("Sec_Video/basic/quality_name").GetComponent<Text>().text = "Quality";
		
		transform.FindChild("Sec_Audio/fx_volume_label").GetComponent<Text>().text = "Volume";

		transform.FindChild("Sec_Mouse/sensitivity_label").GetComponent<Text>().text = "Sensitivity";
		transform.FindChild("Sec_Mouse/invert_label").GetComponent<Text>().text = "Invert Vertically";

		transform.FindChild("Sec_Keyboard/Button_key_default/Text").GetComponent<Text>().text = "Default";
		transform.FindChild("Sec_Keyboard/Button_key_change/Text").GetComponent<Text>().text = "Change";
	}	

	public void OnSectionClicked(int section)
	{
		// Clicking the tab that is already open does nothing, so there is no click sound and no
		// reselection.
		if(section == mSelectedTab)
			return;

		Manager.audioManager.PlaySound2D("click");

		SelectSection(section);
	}
	public void SelectSection(int section)
	{
		// ColorBlock is a struct, so each tab's colors are copied out, changed and assigned back;
		// the button only shows the new normal color after that assignment.
		ColorBlock tabColor = new ColorBlock();

		// deselect previous tab
		if(mSelectedTab != -1)
		{
			tabColor = mTabs[mSelectedTab].colors;
			tabColor.normalColor = new Color(0.2901961f, 0.3450981f, 0.4039216f, 0.7058824f);
			mTabs[mSelectedTab].colors = tabColor;
		}

		// select new tab
		mSelectedTab = section;
		tabColor = mTabs[mSelectedTab].colors;
		tabColor.normalColor = new Color(0.5960785f, 0.509804f, 0.2588235f, 0.7843137f);
		mTabs[mSelectedTab].colors = tabColor;
		
		// disable all sections
		mSectionKeyboard.SetActive(false);
		mSectionMouse.SetActive(false);
		mSectionAudio.SetActive(false);
		mSectionVideo.SetActive(false);
		
		// select section
		switch(section)
		{
		case 0: 
			{
				mSectionKeyboard.SetActive(true); 

				// Opening the keyboard tab always highlights the key_fire row, so the Change
				// button has a line to act on.
				Keyboard_Key_Line kl = mKeyList.transform.Find("key_fire").GetComponent<Keyboard_Key_Line>();
				SelectLine(kl);
				break;
			}
		case 1: mSectionMouse.SetActive(true); break;
		case 2: mSectionAudio.SetActive(true); break;
		case 3: { VideoOptionsSelected(); mSectionVideo.SetActive(true); } break;
		}
	}

	/// <summary>
	/// Each key row commits its own pending binding. The other values go through Manager.options as
	/// strings.
	/// </summary>
	private void ApplySettings()
	{
		// keyboard config
		for(int i = 0; i < mKeyList.transform.childCount; ++i)
		{
			Keyboard_Key_Line kl = mKeyList.transform.GetChild(i).GetComponent<Keyboard_Key_Line>();
			kl.ApplyKey();
		}

		// mouse
		Manager.options.SetValue("mouse_sensivity", mMouseSensivitySlider.value.ToString());
		Manager.options.SetValue("mouse_invert", mMouseInvertToggle.isOn.ToString());

		// audio settings 
		Manager.options.SetValue("audio_fx_volume", mFXVolumeSlider.value.ToString());
		Manager.options.SetValue("audio_music_volume", mMusicVolumeSlider.value.ToString());

		// video
		Resolution res = Screen.resolutions[(int)mResolutionSlider.value];
		Manager.options.SetValue("video_res_width", res.width.ToString());
		Manager.options.SetValue("video_res_height", res.height.ToString());
		Manager.options.SetValue("video_windowed", mWindowedMode.isOn ? "true" : "false");
		Manager.options.SetValue("video_vsync", mVSync.isOn ? "true" : "false");
		Manager.options.SetValue("blood_enabled", mBlood.isOn ? "true" : "false");
		Manager.options.SetValue("video_quality", mVideoQualitySlider.value.ToString());
		// The slider starts at 0 while the stored count starts at 1. A slider value of 2 is saved
		// as "3", and LoadVOptionsFromStats subtracts 1 when it loads it.
		Manager.options.SetValue("video_pxl", ((int)mPxLCountSlider.value+1).ToString());
		// Applying makes the current monitor the one that Cancel returns to.
		mPreviousMonitor = PlayerPrefs.GetInt("UnitySelectMonitor");
		// SetVideo runs after every video option has been written, so it reads the new values.
		Manager.videoManager.SetVideo();

		Manager.options.Save();
		Manager.audioManager.PlaySound2D("click");
	}
	public void OnApply()
	{
		ApplySettings();
	}
	public void OnOK()
	{
		ApplySettings();
		Manager.options.ShowOptionsPanel(false);
	}
	/// <summary>
	/// Nothing is written to Manager.options here. The controls are reset from it, so the next
	/// opening shows the stored state.
	/// </summary>
	public void OnCancel()
	{
		// restore backup settings !!
		for(int i = 0; i < mKeyList.transform.childCount; ++i)
		{
			Keyboard_Key_Line kl = mKeyList.transform.GetChild(i).GetComponent<Keyboard_Key_Line>();
			// Each row drops its pending key and goes back to its current binding.
			kl.UseCurrentKey();
		}
		
		// mouse settings 
		mMouseSensivitySlider.value = float.Parse(Manager.options.GetValue("mouse_sensivity"));
		mMouseInvertToggle.isOn = bool.Parse(Manager.options.GetValue("mouse_invert"));
		
		// audio settings 
		mFXVolumeSlider.value = float.Parse(Manager.options.GetValue("audio_fx_volume"));
		mMusicVolumeSlider.value = float.Parse(Manager.options.GetValue("audio_music_volume"));
		
		// The monitor dropdown writes the PlayerPrefs entry as soon as it changes, so Cancel has
		// to put back the value read when the menu opened or last applied.
		PlayerPrefs.SetInt("UnitySelectMonitor", mPreviousMonitor);
		// This also rebuilds the monitor list, resolution, toggles and sliders from the stored
		// values.
		LoadVOptionsFromStats();
		Manager.options.ShowOptionsPanel(false);
		Manager.audioManager.PlaySound2D("click");
	}

	public void OnBeginDrag()
	{
		// Moving the window to the end of its parent's children draws it above its siblings.
		transform.SetAsLastSibling();
	}
	public void OnDragging(BaseEventData data)
	{
		PointerEventData ped = (PointerEventData)data;
		
		Vector3 pos = transform.position;
		// The window follows the pointer by adding the pointer's movement since the last drag
		// event.
		pos.x += ped.delta.x;
		pos.y += ped.delta.y;
		transform.position = pos;
	}
	public void OnChangeKey()
	{
		if(mSelectedLine != null)
			mSelectedLine.StartChangeMode();
	}
	public void OnUseDefault()
	{
		for(int i = 0; i < mKeyList.transform.childCount; ++i)
		{
			Keyboard_Key_Line kl = mKeyList.transform.GetChild(i).GetComponent<Keyboard_Key_Line>();
			// Every row is told to use its default key. ApplySettings commits the rows through
			// ApplyKey.
			kl.UseDefault();
		}
	}
	public void ScrollKeysSlider()
	{
		Vector3 pos = mKeyList.transform.localPosition;
		// The list moves up one row height per step. A slider value of 3 puts it 99 pixels up.
		pos.y = mKeysSlider.value * mItemsGroupRowOffset;
		mKeyList.transform.localPosition = pos;
	}

	private int GetScrollStepsCount()
	{
		// Rows beyond the visible count. A list with fewer rows gives a negative number, which is
		// returned as 0.
		int steps = mKeyList.transform.childCount - mMaxLinesInList;
		if(steps >= 0) 
			return steps;
		return 0;
	}

	public void ScrollKeysWheel(BaseEventData data)
	{
		PointerEventData ped = (PointerEventData)data;
		// Turning the wheel up gives a positive delta, which lowers the slider value and moves the
		// list toward the top. The clamp keeps the value between 0 and maxValue.
		mKeysSlider.value -= ped.scrollDelta.y;
		mKeysSlider.value = Mathf.Clamp(mKeysSlider.value, 0, mKeysSlider.maxValue);
	}
	public void SelectLine(Keyboard_Key_Line kl)
	{
		// Only one row is highlighted at a time, so the old row is turned off before the new one
		// is stored.
		if(mSelectedLine != null)
			mSelectedLine.Select(false);
		mSelectedLine = kl;
		mSelectedLine.Select(true);	
	}

	// MOUSE CONFIG
	public void OnMouseSensivitySlider()
	{
		// Shows the slider value in the text box with one decimal place.
		mMouseSensivityInput.text = mMouseSensivitySlider.value.ToString("F1");
	}
	public void OnMouseSensivityInput()
	{
		float val;
		// Text that cannot be parsed falls back to the current slider value, and the result is
		// clamped to the slider's range of 1 to 10. For example, "15" becomes 10.0 and "abc" keeps
		// the slider value.
		if(!float.TryParse(mMouseSensivityInput.text, out val))
			val = mMouseSensivitySlider.value;
		val = Mathf.Clamp(val, 1, 10);
		mMouseSensivityInput.text = val.ToString("F1");
		mMouseSensivitySlider.value = val;
	}
	public void OnMouseInverToggle()
	{
	}

	// SOUND CONFIG
	public void OnFXVolumeSlider()
	{
		// The volume changes at once through the audio manager but is only stored on Apply. Cancel
		// sets the sliders back from the stored values.
		Manager.audioManager.ChangeSFXVolume(mFXVolumeSlider.value);
	}
	public void OnMusicVolumeSlider()
	{
		Manager.audioManager.ChangeMusicVolume(mMusicVolumeSlider.value);
	}

	// VIDEO OPTONS!!
	private GameObject	 	 mBasic;
	private GameObject	 	 mAdvanced;

	private Dropdown		 mMonitorDropdown;
	private Slider			 mResolutionSlider;
	
	private Text			 mVideoResolutionValue;
	private Toggle			 mWindowedMode;
	private Toggle			 mVSync;
	private Toggle			 mBlood;
	private Slider			 mVideoQualitySlider;

	private Text			 mVideoQualityValue;
	private Slider			 mPxLCountSlider;
	private Text			 mPxLCountValue;
	
	private Slider			 mTextureQualitySlider;
	private Text			 mTextureQualityValue;
	private Slider			 mAnisotropicTexSlider;
	private Text			 mAnisotropicTexValue;
	private Slider			 mShadowQualitySlider;
	private Text			 mShadowQualityValue;

	private Slider			 mTerDetailDstSlider;
	private Text			 mTerDetailDstValue;
	private Slider			 mSSAASlider;
	private Text			 mSSAAValue;
	private Slider			 mSsaoSlider;
	private Text			 mSSAOValue;

	private Toggle			 mBloomToggle;

	/// <summary>
	/// Monitor index taken from PlayerPrefs when the window opened or when settings were last
	/// applied. OnCancel writes it back.
	/// </summary>
	private int				 mPreviousMonitor;

	/// <summary>
	/// Looks for the stored width and height in Screen.resolutions. When nothing matches, index 0
	/// is used.
	/// </summary>
	private int GetCurrentResolutionIndex()
	{
		int curResW = int.Parse(Manager.options.GetValue("video_res_width"));
		int curResH = int.Parse(Manager.options.GetValue("video_res_height"));
		for(int i = 0; i < Screen.resolutions.Length; ++i)
		{
			Resolution res = Screen.resolutions[i];
			if(res.width == curResW && res.height == curResH)
			{
				return i;
			}
		}
		return 0;
	}
	
	private void LoadVOptionsFromStats()
	{
		// MONITOR LIST
		List<string> monitorOptions = new List<string>();
		int mon = PlayerPrefs.GetInt("UnitySelectMonitor");
		// Only the first three displays get names, so with more displays the list still has three
		// entries.
		for(int i = 0; i < Display.displays.Length; ++i)
		{
			if(i == 0) monitorOptions.Add("Primary");
			if(i == 1) monitorOptions.Add("Secondary");
			if(i == 2) monitorOptions.Add("Tertiary");
		}
		mMonitorDropdown.ClearOptions();
		mMonitorDropdown.AddOptions(monitorOptions);
		// Listeners are removed before the value is set. OnMonitorSelected calls this method
		// again, so it would otherwise run on this assignment.
		mMonitorDropdown.onValueChanged.RemoveAllListeners();
		mMonitorDropdown.value = mon;
		mMonitorDropdown.onValueChanged.AddListener(OnMonitorSelected);
		// The resolution slider covers every index of Screen.resolutions.
		mResolutionSlider.maxValue = Screen.resolutions.Length - 1;
		mResolutionSlider.value = GetCurrentResolutionIndex();
		mVideoResolutionValue.text = Screen.resolutions[(int)mResolutionSlider.value].width.ToString() +" x "+ Screen.resolutions[(int)mResolutionSlider.value].height.ToString();
		// Each toggle is set from its stored value, so a reload drops an unapplied change.
		mWindowedMode.isOn = Manager.options.GetValue("video_windowed") == "true";
		mVSync.isOn = Manager.options.GetValue("video_vsync") == "true";
		mBlood.isOn = Manager.options.GetValue("blood_enabled") == "true";

		mPxLCountSlider.value = int.Parse(Manager.options.GetValue("video_pxl"))-1;
		mVideoQualitySlider.value = int.Parse(Manager.options.GetValue("video_quality"));
		// Values 0 to 3 get a name. Any other value leaves the label unchanged.
		switch((int)mVideoQualitySlider.value)
		{
		case 0: mVideoQualityValue.text = "Low"; break;
		case 1: mVideoQualityValue.text = "Medium"; break;
		case 2: mVideoQualityValue.text = "High"; break;
		case 3: mVideoQualityValue.text = "Ultra"; break;
		}
	}
	
	private void OnMonitorSelected(int monitor)
	{
		// The choice is written to PlayerPrefs at once, before Apply, which is why OnCancel
		// restores mPreviousMonitor.
		PlayerPrefs.SetInt("UnitySelectMonitor", monitor);
		LoadVOptionsFromStats();
	}
	
	public void InitVideoOptions()
	{
		mBasic = transform.Find("Sec_Video/basic").gameObject;
		mMonitorDropdown = transform.Find("Sec_Video/basic/monitor_list").GetComponent<Dropdown>(); 
		mResolutionSlider = transform.Find("Sec_Video/basic/res_slider").GetComponent<Slider>();
		
		mVideoResolutionValue = transform.Find("Sec_Video/basic/res_label").GetComponent<Text>();
		mWindowedMode = transform.Find("Sec_Video/basic/wind_toggle").GetComponent<Toggle>();
		mVSync = transform.Find("Sec_Video/basic/vs_toggle").GetComponent<Toggle>();
		mBlood = transform.Find("Sec_Video/basic/blood_toggle").GetComponent<Toggle>();
		mVideoQualitySlider = transform.Find("Sec_Video/basic/quality_slider").GetComponent<Slider>();
		mVideoQualityValue = transform.Find("Sec_Video/basic/quality_label").GetComponent<Text>();
		mAdvanced = transform.Find("Sec_Video/advanced").gameObject;
		mPxLCountSlider = transform.Find("Sec_Video/advanced/pxl_slider").GetComponent<Slider>();
		mPxLCountValue = transform.Find("Sec_Video/advanced/pxl_label").GetComponent<Text>();

		// Read before any dropdown change, so Cancel has the monitor that was set when the window
		// opened.
		mPreviousMonitor = PlayerPrefs.GetInt("UnitySelectMonitor");

		LoadVOptionsFromStats();

		// Stops the video handlers from applying presets or pixel light counts until
		// DelayedUnlockControls sets the flag back two frames later.
		mSliderChangeApply = false;
		StartCoroutine(DelayedUnlockControls());
	}

	/// <summary>
	/// While this is false, the slider handlers update their labels but do not change quality
	/// settings.
	/// </summary>
	private bool mSliderChangeApply = true;
	public void VideoOptionsSelected()
	{
		mBasic.SetActive(true);
	}

	public void ToAdvanced()
	{
		Manager.audioManager.PlaySound2D("click");
		mBasic.SetActive(false);
		mAdvanced.SetActive(true);

		mSliderChangeApply = false;
		// A value of 4 marks advanced mode. OnPxLightSlider acts only at this value, and the
		// quality label has no name for it.
		mVideoQualitySlider.value = 4;
		// Refreshes the pixel light label while mSliderChangeApply is false, so QualitySettings is
		// not changed here.
		OnPxLightSlider();
		Manager.videoManager.SetVideoQualityFromPlayerPrefs();
		StartCoroutine(DelayedUnlockControls());
	}
	private IEnumerator DelayedUnlockControls()
	{
		// Each yield of 0 waits one frame, so two frames pass before the handlers may apply
		// settings again.
		yield return 0;
		yield return 0;
		mSliderChangeApply = true;
	}
	public void ToBasic()
	{
		Manager.audioManager.PlaySound2D("click");
		mBasic.SetActive(true);
		mAdvanced.SetActive(false);
	}

	// BASIC CONTROLS
	public void OnResolutionSlider()
	{
		mVideoResolutionValue.text = Screen.resolutions[(int)mResolutionSlider.value].width.ToString() +" x "+Screen.resolutions[(int)mResolutionSlider.value].height.ToString();
	}
	public void OnWindowedModeToggle()
	{
	}
	public void OnVSyncToggle()
	{
	}
	public void OnBrightnessSlider()
	{
	}
	public void OnVideoQualitySlider()
	{
		switch((int)mVideoQualitySlider.value)
		{
		case 0: mVideoQualityValue.text = "Low"; break;
		case 1: mVideoQualityValue.text = "Medium"; break;
		case 2: mVideoQualityValue.text = "High"; break;
		case 3: mVideoQualityValue.text = "Ultra"; break;
		}
		// The label is always updated. The preset is applied only when the controls are not
		// locked.
		if(!mSliderChangeApply) return;
		Manager.videoManager.SetVideoQualityPreset((int)mVideoQualitySlider.value);
	}

	// ADVANCED CONTROLS
	public void OnPxLightSlider()
	{
		// The pixel light count is only used when the quality slider is at 4, the advanced value
		// that ToAdvanced sets.
		if((int)mVideoQualitySlider.value != 4)
			return;

		// The count is shown and applied as the slider value plus one, so a slider value of 0
		// means one pixel light.
		mPxLCountValue.text = ((int)mPxLCountSlider.value+1).ToString();
		if(!mSliderChangeApply) return;
		QualitySettings.pixelLightCount = (int)mPxLCountSlider.value+1;
	}
	public void OnBloodToggle()
	{
	}
}
