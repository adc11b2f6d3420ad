/*
 * Keeps the game's settings as child GameObjects, each with an Option component, and looks them up
 * by child name. Init must run before the getters and setters, which use the map it builds; Load
 * and Save walk the children directly. Key bindings are stored as the integer value of a KeyCode.
 * The same component also creates, fades in, fades out and destroys the options menu panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Options : MonoBehaviour {

    Dictionary<string, Option> mMap;
    public Menu_Options mMenuOptions;  // Child prefab instance
    IEnumerator mCoroutineOptionsShow;


    public void Init() {
        // A duplicate child name makes Dictionary.Add throw.
        mMap = new Dictionary<string, Option>();

        for (int i = 0; i < transform.childCount; i++) {
            mMap.Add (transform.GetChild(i).name, transform.GetChild(i).GetComponent<Option>());
        }
    }


    public void Load()
    {
        for (int i = 0; i < transform.childCount; i++) {
            Option op = transform.GetChild (i).GetComponent<Option>();
            op.Load();
        }
    }


    public void Save()
    {
        for (int i = 0; i < transform.childCount; i++) {
            Option op = transform.GetChild (i).GetComponent<Option>();
            op.Save();
        }
        // Writes PlayerPrefs to disk once every child has stored its value.
        PlayerPrefs.Save();
    }


    public string GetValue(string optionName)
    {
        if (!mMap.ContainsKey (optionName)) {
            // Unknown names read as an empty string, and SetValue likewise ignores unknown keys.
            return string.Empty;
        }
        return mMap [optionName].value;
    }


    public string GetDefaultValue(string optionName)
    {
        if (!mMap.ContainsKey (optionName)) {
            return string.Empty;
        }
        return mMap [optionName].defaultValue;
    }


    public void SetValue(string key, string value)
    {
        if (!mMap.ContainsKey (key)) {
            return;
        }
        mMap [key].value = value;
    }


    public KeyCode GetKeyBinding(string action)
    {
        string value = GetValue(action);
        // An unknown action gives an empty string, which int.Parse rejects with a FormatException;
        // a stored "97" is cast to (KeyCode)97.
        int numValue = int.Parse(value);
        return (KeyCode)numValue;
    }


    public KeyCode GetDefaultKeyBinding(string action)
    {
        string value = GetDefaultValue(action);
        int numValue = int.Parse(value);
        return (KeyCode)numValue;
    }

    public void ShowOptionsPanel(bool show)
    {
        // Ignored while a fade is running, when showing a panel that is already open, or when
        // hiding with no panel open.
        if (mCoroutineOptionsShow != null || (mMenuOptions != null && show) || 
            (mMenuOptions == null && !show)) {
            return;
        }

        if (show) {
            GameObject options = Instantiate (Resources.Load ("Prefabs/Menu/Options")) as GameObject;
            mMenuOptions = options.GetComponent<Menu_Options> ();
            mMenuOptions.transform.SetParent(GameObject.Find("MenuCanvas").transform, false);
            mMenuOptions.transform.SetAsLastSibling ();
            mMenuOptions.transform.localPosition = new Vector3 (0f, 0f, 0f);
            // The panel starts fully transparent. The coroutine changes alpha by 4 per real-time
            // second, so fading in or out takes about 0.25 s.
            mMenuOptions.GetComponent<CanvasGroup> ().alpha = 0f;

            // Fade in
            mCoroutineOptionsShow = ShowOptionsCrt (true);
        } else {
            // Fade out
            mCoroutineOptionsShow = ShowOptionsCrt (false);
        }

        StartCoroutine (mCoroutineOptionsShow);
    }

    private IEnumerator ShowOptionsCrt(bool show)
    {
        if (show) {
            while (mMenuOptions.GetComponent<CanvasGroup> ().alpha < 1f) {
                mMenuOptions.GetComponent<CanvasGroup> ().alpha += 4f * Time.unscaledDeltaTime;
                yield return null;
            }
        } else {
            while (mMenuOptions.GetComponent<CanvasGroup> ().alpha > 0f) {
                mMenuOptions.GetComponent<CanvasGroup> ().alpha -= 4f * Time.unscaledDeltaTime;
                yield return null;
            }

            // After DestroyImmediate, Unity's overloaded null check reports mMenuOptions as null,
            // so a later show passes the guard. Clearing the coroutine field lets the panel be
            // toggled again.
            DestroyImmediate (mMenuOptions.gameObject);
        }
        mCoroutineOptionsShow = null;
    }
}
