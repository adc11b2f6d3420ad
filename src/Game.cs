/*
 * On start, caches the Shooter, switches to the floating menu camera and registers the main camera
 * in Manager. SpotSelected resets the camera, switches to the shooter view, selects the named
 * spot, moves the shooter to the spot's pose and launches it.
 */
using UnityEngine;

public class Game : MonoBehaviour {

	void Start () {

        mShooter = GameObject.Find("Shooter").GetComponent<Shooter>();
        ShowShooterFPP(false);

        Manager.camera = GameObject.Find("MainCamera").GetComponent<Camera>();
	}

    void Update() {

    }

    Shooter mShooter;

    public void ShowShooterFPP(bool show)
    {
        // The floating menu camera and the shooter are toggled to opposite states.
        Manager.menuManager.EnableFloatingCamera(!show);
        mShooter.Activate(show);
    }

    public void SpotSelected(string name)
    {
        Manager.camera.transform.position = Vector3.zero;
        Manager.camera.transform.rotation = Quaternion.identity;
        
        ShowShooterFPP(true);

        Spot spot = Manager.spots.SetCurrentSpot(name);        
        mShooter.SetPos(spot.transform.position, spot.transform.rotation);

        // start the test
        spot.Launch();
    }
}
