/*
 * Holds the player's settings in a static options instance, loaded once from a binary file in the
 * persistent data folder and written back whole by Save. A missing or unreadable file yields
 * defaults, and write failures are swallowed. Scoring mode is an int where 0 means standard and 1
 * means Vegas.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

[Serializable]
public class GameOptions
{
    /// <summary>
    /// DATA_FILE is a const, so its value is ready even though it is declared after this
    /// initializer.
    /// </summary>
    public static GameOptions options = LoadOptions();

    private const string DATA_FILE = "/go.dat";

    public Boolean draw3 = false;

    public int scoreType = 0;

    public Boolean soundOff = false;

    public Boolean musicOff = false;

	/// <summary>
	/// Defaults to true, so auto hints start off whenever defaults are used.
	/// </summary>
	public Boolean autoHintOff = true;

    public Boolean scoreAnimationOff = false;

    public static GameOptions LoadOptions()
    {
        if (File.Exists(Application.persistentDataPath + GameOptions.DATA_FILE))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;
            GameOptions result = null;

            try
            {
                file = File.Open(Application.persistentDataPath + GameOptions.DATA_FILE, FileMode.Open);
                result = (GameOptions)bf.Deserialize(file);
            }
            catch { }
            finally
            {
                if (file != null)
                    file.Close();
            }

            return result == null ? new GameOptions() : result;
        }

        return new GameOptions();
    }

    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        try
        {
            file = File.Create(Application.persistentDataPath + GameOptions.DATA_FILE);
            bf.Serialize(file, options);
        }
        catch { }
        finally
        {
            if (file != null)
                file.Close();
        }
    }

    public void SetScoreStandard()
    {
        scoreType = 0;
    }

    public void SetScoreVegas()
    {
        scoreType = 1;
    }

    public bool IsStandardScore()
    {
        // A scoreType other than 0 or 1 makes both checks false.
        return scoreType == 0;
    }

    public bool IsVegasScore()
    {
        return scoreType == 1;
    }
}
