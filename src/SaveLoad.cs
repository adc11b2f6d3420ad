/*
 * Save creates or overwrites savedGames.gd in the persistent data folder and closes it without
 * writing; Load opens that file only if it exists, then closes it without reading.
 */
using UnityEngine;
using System.IO;


public static class SaveLoad
{
    public static void Save()
    {
        FileStream file = File.Create(Application.persistentDataPath + "/savedGames.gd");

        file.Close();
        return;
    }
    public static void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/savedGames.gd"))
        {
            FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);

            file.Close();
        }
    }
}
