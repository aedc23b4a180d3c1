/*
 * Writes and reads a SaveGame as a binary file named after the save in the persistent data folder.
 * Vector3 has no serializable form of its own, so the formatter hands it to
 * Vector3SerializationSurrogate.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveGameSystem
{
    static BinaryFormatter GetFormatter()
    {
        SurrogateSelector selector = new SurrogateSelector();
        selector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), new Vector3SerializationSurrogate());
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.SurrogateSelector = selector;
        return formatter;
    }

    static string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".sav");
    }

    public static bool SaveGame(SaveGame saveGame, string name)
    {
        try
        {
            using (FileStream stream = new FileStream(GetPath(name), FileMode.Create))
            {
                GetFormatter().Serialize(stream, saveGame);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Returns null when there is no save file or it can't be read.
    /// </summary>
    public static SaveGame LoadGame(string name)
    {
        if (!File.Exists(GetPath(name)))
        {
            return null;
        }
        try
        {
            using (FileStream stream = new FileStream(GetPath(name), FileMode.Open))
            {
                return GetFormatter().Deserialize(stream) as SaveGame;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// Returns false when there was no save file to delete.
    /// </summary>
    public static bool DeleteSaveGame(string name)
    {
        if (!File.Exists(GetPath(name)))
        {
            return false;
        }
        File.Delete(GetPath(name));
        return true;
    }
}
