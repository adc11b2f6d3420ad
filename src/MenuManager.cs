/*
 * Runs the menu flow. On start it registers itself, spawns the Manager prefab and shows the main
 * screen. SetScreen swaps screen prefabs, loaded by name, under the menu canvas, and lets the old
 * screen fade out when it has a fader. A self-restarting coroutine keeps the camera drifting
 * around a spot marker until EnableFloatingCamera(false) stops the latest handle.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Utility;

public class MenuManager : MonoBehaviour {
    private GameObject mMenuCanvas = null;
    private GameObject mCurrentScreen = null;
    private GameObject mSpotCameraPos = null;
    private Coroutine mMoveCamera = null;

    private void Start() {
        Manager.menuManager = this;
        mMenuCanvas = GameObject.Find("MenuCanvas");

        //Spawn Manager object
        GameObject manager = Instantiate(Resources.Load("Prefabs/Manager")) as GameObject;
        manager.name = "Manager";
        manager.GetComponent<Manager>().Init();

        SetScreen("Menu_Main");

        // This is assigned after SetScreen, which still works because the new screen's Start,
        // which reads Manager.camera, runs only after this method returns.
        Manager.camera = GameObject.Find("MainCamera").GetComponent<Camera>();
    }

    public void EnableFloatingCamera (bool enable) {
        Manager.camera.fieldOfView = 70f;

        if (enable) {
            mSpotCameraPos = GameObject.Find("CameraSpotSelection");
            Manager.camera.transform.SetParent(null);
            Manager.camera.transform.position = mSpotCameraPos.transform.position;
            Manager.camera.transform.rotation = mSpotCameraPos.transform.rotation;
            // Each restart stores a new handle here, so stopping always targets the running move.
            mMoveCamera = StartCoroutine(MoveCamera());
        } else { 
            StopCoroutine(mMoveCamera);
        }
    }

    IEnumerator MoveCamera () {
        Vector3 currentPos = Manager.camera.transform.position;
        // Picks a point up to 1.5 units from the marker in a random direction; each move starts
        // from where the last one ended.
        Vector3 destination = mSpotCameraPos.transform.position + Random.rotation * Vector3.forward * Random.value * 1.5f;
        float t = 0f;
        float tt = 0f;
        // With 2.5 s, t grows by deltaTime/2.5 each frame, and SmoothStep eases the start and end
        // of the move.
        float interpTimeRand = Random.Range(2f, 3f);
        while (t < 1f) {
            t += Time.deltaTime / interpTimeRand;
            tt = Mathf.SmoothStep(0.0f, 1.0f, t);
            Manager.camera.transform.position = Vector3.Lerp(currentPos, destination, tt);
            yield return null;
        }

        // Chains the next random move, so the drift never ends on its own.
        mMoveCamera = StartCoroutine(MoveCamera());
    }

    public void SetScreen (string name) {
        bool fadeInInstant = false;

        if (mCurrentScreen != null) {
            // Leaving the weapon screen makes the next screen appear without a fade-in.
            if (mCurrentScreen.name == "Menu_Weapon") {
                fadeInInstant = true;
            }

            CanvasFader fader = mCurrentScreen.GetComponent<CanvasFader>();
            // An old screen with a fader and a different name is handed to FadeDown; re-requesting
            // the same name, or a screen with no fader, destroys it at once.
            if (fader != null && mCurrentScreen.name != name)
                fader.FadeDown(true, false);
            else
                Destroy(mCurrentScreen);
        }

        // An empty name only removes the current screen.
        if (name != string.Empty) {
            mCurrentScreen = Instantiate(Resources.Load("Prefabs/Menu/" + name)) as GameObject;
            mCurrentScreen.transform.SetParent(mMenuCanvas.transform, false);
            // Placed first so the outgoing, still-fading screen draws over it.
            mCurrentScreen.transform.SetAsFirstSibling();
            mCurrentScreen.name = name;
            // Every screen prefab must carry a CanvasFader, or this throws.
            mCurrentScreen.GetComponent<CanvasFader>().fadeInInstant = fadeInInstant;
        }
    }

    public GameObject GetCurrentScreen () {
        return mCurrentScreen;
    }
}
