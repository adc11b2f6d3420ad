/*
 * Shows a button for each map spot and moves it to the spot's screen position every frame.
 * Hovering over a button enlarges it and shows the spot's description. Clicking a button picks
 * that spot, but only once: it hides the cursor, stops the music and starts a curtain animation
 * whose callback hands the spot to the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Menu_SpotSelection:MonoBehaviour
{
	/// <summary>
	/// Spot name kept between the click and RunGame.
	/// </summary>
	string				 mSelectedSpot;
	
	Transform			 mSpotButtons;
	SpotDescription		 mSpotDesc;
	Transform			 mSelectedButton;

	/// <summary>
	/// Set on the first selection, so later clicks are ignored.
	/// </summary>
	bool				 mSpotSelected;

	void Start()
	{
		mSpotDesc = transform.Find("SpotDescRoot").GetComponent<SpotDescription>();
		mSpotButtons = transform.Find("SpotButtons");
		
		PositionSpotButtons();
		Manager.camera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().enabled = false;

		mSpotSelected = false;
	}

	void Update()
	{
		// Runs every frame so the buttons stay on their spots while the camera moves.
		PositionSpotButtons();
	}
	
	Transform GetButtonByName(string name)
	{
		for(int i = 0; i < mSpotButtons.childCount; ++i)
		{
			if(mSpotButtons.GetChild(i).name == name)
			{
				return mSpotButtons.GetChild(i);
			}
		}
		// Returns null when no button has that name.
		return null;
	}

	public void OnBackButtonPressed()
	{
		Manager.audioManager.PlaySound2D("click");

		Manager.menuManager.SetScreen("Menu_Main");
	}
	public void OnPointerEnterSpot(string spotName)
	{
		Manager.audioManager.PlaySound2D("beep_light");

		Spot spot = Manager.spots.GetSpotByName(spotName);

		// Button names match spot names, so the hovered button is found by name.
		mSelectedButton = GetButtonByName(spotName);
		mSelectedButton.localScale = new Vector3(1.2f, 1.2f, 1);
		mSpotDesc.Show(spot, mSelectedButton.position);
	}
	public void OnPointerExitSpot()
	{
		mSelectedButton.localScale = new Vector3(1, 1, 1);
		mSpotDesc.Hide();
	}
	public void OnSpotSelected(string spotName)
	{
		if(mSpotSelected) return;

		mSpotSelected = true;

		Utils.CursorVisible(false);
		mSelectedSpot = spotName;
		StopAllCoroutines();
		// RunGame is passed as the callback of the curtain animation.
		Manager.curtain.Animate(RunGame, 1);

		Manager.audioManager.PlaySound2D("Group_invite");
		Manager.audioManager.StopMusic(0.5f);
	}
	private void RunGame()
	{
		Manager.game.SpotSelected(mSelectedSpot);
		Manager.menuManager.SetScreen(string.Empty);

		Manager.audioManager.PlayAmbient("ambience_wind_stereo_loop");
	}
	private void PositionSpotButtons()
	{
		List<Spot> spots = Manager.spots.GetSpots();
		// Button i is placed on spot i. The child order must match Manager.spots.GetSpots(), and
		// there must be at least as many spots as buttons.
		for(int i = 0; i < mSpotButtons.childCount; ++i)
		{
			Vector3 pos = Manager.camera.WorldToScreenPoint(spots[i].transform.position);
			mSpotButtons.GetChild(i).transform.position = pos;
		}
	}
}
