using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One row of the key binding list. Rows with an empty actionName are not bindings and skip all key
/// handling.
/// </summary>
public class Keyboard_Key_Line : MonoBehaviour {

    // Name to be placed in Manager.options
    public string actionName;

    // Components
    private Image mBackground;
    private Text mKeyValueText;
    private bool mIsDuringChange;
    private float mTimer;
    // Manager menu_options will call this methods to apply/check on Apply
    // Stores current available key for given action
    private string mKeyCode;
    // If selected, will react to mouse click
    private bool mSelected;


    void Start () {
        mIsDuringChange = false;
        if (actionName == string.Empty) {
            return;
        }
        mKeyValueText = transform.Find ("Text 2").GetComponent<Text>();

        UseCurrentKey ();
    }


    /// <summary>
    /// While changing, the key text blinks every 0.3 s and every KeyCode value below 330 is polled;
    /// the first key down, mouse buttons included, becomes the binding, stored as its numeric value
    /// in text.
    /// </summary>
    void Update () {
        if (mIsDuringChange) {
            // ***********************************
            // Show mode key on/off ( ON > OFF > ON > OFF > ... )
            // ***********************************
            mTimer += Time.unscaledDeltaTime;
            if (mTimer > 0.3f) {
                mKeyValueText.gameObject.SetActive (!mKeyValueText.gameObject.activeSelf);
                mTimer = 0f;
            }

            // ***********************************
            // Scan for new key
            // ***********************************
            for (int i = 0; i < 330; i++) {
                if (Input.GetKeyDown ((KeyCode)i)) {
                    // Save key code
                    mKeyCode = i.ToString();

                    // Show new pressed text
                    mKeyValueText.text = ((KeyCode)i).ToString ();
                    // Forced visible because the blink may have left it hidden.
                    mKeyValueText.gameObject.SetActive (true);

                    // Exit mode
                    mIsDuringChange = false;
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                    return;
                }
            }
        }
    }


    public void OnClick()
    {
        // Stop if we are during keyboard mode
        if (Cursor.lockState == CursorLockMode.Locked) {
            return;
        }

        // Select
        Manager.options.mMenuOptions.SelectLine (this);
    }


    /// <summary>
    /// Both branches reset alpha to 0; only selecting fades the background up afterwards.
    /// </summary>
    public void Select(bool select)
    {
        mSelected = select;
        // A fade still running from an earlier select would lift the background again.
        StopAllCoroutines();
        Color c = GetComponent<Image>().color;
        if (select) {
            c.a = 0f;   
            StartCoroutine (FadeBcg (true));
        } else {
            c.a = 0f;
        }
        GetComponent<Image>().color = c;
    }


    IEnumerator FadeBcg(bool up)
    {
        Color c = GetComponent<Image>().color;

        // Fade up
        if (up) {
            // 4 per second, so reaching 0.8 takes about 0.2 s of real time.
            while (c.a < 0.8f) {
                c.a += 4f * Time.unscaledDeltaTime;
                GetComponent<Image> ().color = c;
                yield return null;
            }
        }
        // Fade down
        else {
            while (c.a > 0f) {
                c.a -= 4f * Time.unscaledDeltaTime;
                GetComponent<Image> ().color = c;
                yield return null;
            }
        }
    }


    public void StartChangeMode()
    {
        // Hide mouse and clip it at the center (lock state)
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // Reset variables
        mTimer = 0f;
        mIsDuringChange = true;
    }


    public void UseCurrentKey()
    {
        // Not a row for key changing
        if (actionName == string.Empty) {
            return;
        }
        // Update current key code
        mKeyCode = Manager.options.GetValue(actionName);

        // Update corresponding option canvas text
        mKeyValueText.text = Manager.options.GetKeyBinding(actionName).ToString ();
    }


    /// <summary>
    /// Only copies the key into Manager.options; writing to disk is left to Options.Save.
    /// </summary>
    public void ApplyKey()
    {
        // Not a row for key changing
        if (actionName == string.Empty) {
            return;
        }
        // Save key selected to Manager.options
        Manager.options.SetValue (actionName, mKeyCode);
    }


    public void OnMouseEnter()
    {
        if (mSelected || Cursor.lockState == CursorLockMode.Locked) {
            return;
        }

        Color c = GetComponent<Image>().color;
        c.a = 0.1f;
        GetComponent<Image>().color = c;
    }


    public void OnMouseExit()
    {
        if (mSelected) {
            return;
        }

        Color c = GetComponent<Image>().color;
        c.a = 0f;
        GetComponent<Image>().color = c;
    }


    public void UseDefault()
    {
        // Not a row for key changing
        if (actionName == string.Empty) {
            return;
        }

        // Update current key code
        mKeyCode = Manager.options.GetDefaultValue(actionName);

        // Update corresponding option canvas text
        mKeyValueText.text = Manager.options.GetDefaultKeyBinding(actionName).ToString ();
    }


    public void WheelScroll(BaseEventData data)
    {
        Manager.options.mMenuOptions.ScrollKeysWheel(data);
    }
}
