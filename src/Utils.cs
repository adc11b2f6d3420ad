using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class Utils
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// A hidden cursor is locked to the window centre; a shown one moves freely.
    /// </summary>
    public static void CursorVisible(bool visible)
    {
        Cursor.visible = visible;
        Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
    }
}
