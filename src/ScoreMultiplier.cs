/*
 * Toggles this object's Text: Show sets its text and color and enables it, and Hide disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMultiplier : MonoBehaviour {

    public void Show(string text, Color c)
    {
        GetComponent<Text> ().enabled = true;
        GetComponent<Text> ().text = text;
        GetComponent<Text> ().color = c;
    }

    public void Hide()
    {
        GetComponent<Text> ().enabled = false;
    }
}
