/*
 * Keeps every daily result keyed by a yyyy-MM-dd string, loaded once into a static instance from a
 * binary file in the persistent data folder. Callers change records through SetDateSolved and must
 * call Save to write the whole instance back. Load and save errors are swallowed, so a missing or
 * unreadable file gives an empty record set.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class DailyRecord
{
    private const string LEVEL_PATH = "/daily.dat";

    public static DailyRecord instance = Load();

    public Dictionary<string, LocalDailyRecord> records;

    private DailyRecord()
    {
        records = new Dictionary<string, LocalDailyRecord>();
    }

    public static DailyRecord Load()
    {
        if (File.Exists(Application.persistentDataPath + LEVEL_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;
            DailyRecord result = null;

            try
            {
                file = File.Open(Application.persistentDataPath + LEVEL_PATH, FileMode.Open);
                result = (DailyRecord)bf.Deserialize(file);
            }
            catch { }
            finally
            {
                if (file != null)
                    file.Close();
            }

            // Any read or cast failure leaves result null, giving a fresh empty store instead of
            // an exception.
            return result == null ? new DailyRecord() : result;
        }

        return new DailyRecord();
    }

    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        try
        {
            file = File.Create(Application.persistentDataPath + LEVEL_PATH);
            bf.Serialize(file, instance);
        }
        catch { }
        finally
        {
            if (file != null)
                file.Close();
        }
    }

    /// <summary>
    /// Counts every stored day, including records whose score is zero.
    /// </summary>
    public int GetCrownCount()
    {
        return records.Count;
    }

    public bool IsDateSolved(int year, int month, int day)
    {
        return IsDateSolved(new DateTime(year, month, day));
    }

    public bool IsDateSolved(DateTime dateTime)
    {
        return IsDateSolved(dateTime.ToString("yyyy-MM-dd"));
    }

    /// <summary>
    /// Both other overloads end here after formatting the date with two-digit month and day.
    /// </summary>
    public bool IsDateSolved(string dateString)
    {
        return records.ContainsKey(dateString) && records[dateString].score > 0;
    }

    /// <summary>
    /// Replaces any earlier record for the same day; the event fires whenever the count is 3 after
    /// the write, an overwrite at that size included.
    /// </summary>
    public void SetDateSolved(string dateString, LocalDailyRecord record)
    {
        records[dateString] = record;

        if (records.Count == 3)
        {
            AppEventsUtil.logEvent(AppEventsUtil.EVENT_DAILY_3);
        }
    }
}
