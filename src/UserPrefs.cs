/*
 * Thin static wrapper over PlayerPrefs. It adds defaults for absent keys, stores bools as 0/1 ints
 * and dates as invariant-culture strings. Init compares the stored app version with the running
 * one to set isNewInstall or isNewVersion.
 */
using UnityEngine;
using System;

public class UserPrefs : MonoBehaviour
{
    public static bool isNewVersion = false;
    public static bool isNewInstall = false;
    public static string previousAppVersion = "";
    
    private static readonly string versionPPKey = "appVersion";
    
    /// <summary>
    /// Resets the flags before checking, so repeated calls reflect only the stored state. The
    /// current version is written after the comparison; writing it earlier would make every version
    /// look unchanged.
    /// </summary>
    public static void Init()
    {
        isNewVersion = false;
        isNewInstall = false;
        
        previousAppVersion = "";
        if (HasKey(versionPPKey))
        {
            previousAppVersion = GetString(versionPPKey);
            // Any string difference counts as a new version, including a downgrade.
            if (previousAppVersion != Application.version)
            {
                isNewVersion = true;
            }
        }
        else
        {
            isNewInstall = true;
        }

        SetString(versionPPKey, Application.version);

        Debug.Log("Application.version: " + Application.version + " isNewInstall: " + isNewInstall + " isNewVersion: " + isNewVersion + " previousAppVersion: " + previousAppVersion);
    }
    
    
    public static string GetString(string key, string defaultValue = "")
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key);
        return defaultValue;
    }

    /// <summary>
    /// Behaves the same as setString below; both write through PlayerPrefs.SetString.
    /// </summary>
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool getBool(string key, bool defaultValue = false)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Any nonzero stored int reads as true, not only 1.
            if (PlayerPrefs.GetInt(key) == 0)
                return false;
            else
                return true;
        }
        return defaultValue;
    }
    public static void setBool(string key, bool val)
    {
        if (val == true)
            PlayerPrefs.SetInt(key, 1);
        else
            PlayerPrefs.SetInt(key, 0);
    }

    /// <summary>
    /// A missing key yields -1 unless another default is given, so callers cannot tell it apart
    /// from a stored -1.
    /// </summary>
    public static int getInt(string key, int defaultValue = -1)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetInt(key);
        return defaultValue;
    }
    public static void setInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }


    public static float getFloat(string key, float defaultValue = -1)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetFloat(key);
        return defaultValue;
    }
    public static void setFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
    }

    public static void setString(string key, string sValue)
    {
        PlayerPrefs.SetString(key, sValue);
    }
    public static string getString(string key, string defaultValue = "")
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetString(key);
        return defaultValue;
    }

    public static void setDate(string key, DateTime date)
    {
        // Invariant culture keeps the stored text parseable by getDate regardless of device
        // locale.
        PlayerPrefs.SetString(key, date.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// The default parameter is DateTime's default value, DateTime.MinValue.
    /// </summary>
    public static DateTime getDate(string key, DateTime defaultDate = new DateTime())
    {
        if (PlayerPrefs.HasKey(key))
            return System.DateTime.Parse(PlayerPrefs.GetString(key), System.Globalization.CultureInfo.InvariantCulture);
        return defaultDate;
    }




    public static void Save()
    {
        // Forces PlayerPrefs to write pending changes to disk.
        PlayerPrefs.Save();
    }

    public static void DeleteKey(string key)
    {
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
