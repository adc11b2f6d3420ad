/*
 * Holds one string setting, persisted in PlayerPrefs under this GameObject's name; Load falls back
 * to defaultValue when nothing was saved.
 */
using UnityEngine;

public class Option : MonoBehaviour
{
    public string value;
    public string defaultValue;


    public void Save()
    {
        PlayerPrefs.SetString(gameObject.name, value);
    }


    public void Load()
    {
        if (PlayerPrefs.HasKey(gameObject.name)) {
            value = PlayerPrefs.GetString(gameObject.name);
        } else {
            RestoreDefault();
        }
    }


    public void RestoreDefault()
    {
        value = defaultValue;
    }



}
