/*
 * Holds one set of tunable economy values (a timestamp, per-level time lists, ad location
 * settings, notification settings, product price strings and a lives-for-record count) and moves
 * them between a decoded JSON document, another instance and UserPrefs. LoadJson and LoadFromJson
 * fill the fields from JSON and fail on the first missing or malformed section, while Overwrite
 * merges a second instance into this one only when that instance's date is later.
 * SaveToPlayerPrefs, LoadFromPlayerPrefs and DeleteFromPlayerPrefs write, read and remove keys
 * built as prefix + section key + item name, so instances with different prefixes keep separate
 * stored copies. When stored data is absent, and for level times missing from JSON, defaults come
 * from EconomySettings, AdManager and NotificationsManager.
 */
using System.Text;
using System;
using System.Collections.Generic; //Dictionary
using UnityEngine;
using Prime31;

public class EconomyVariableSettings
{
    //Player prefs
    string prefix = ""; //all keys will begin with this
    /// <summary>
    /// Separates a level number from its time list inside one level entry of the encoded
    /// level-times string, e.g. "3;10,100,120".
    /// </summary>
    const char valueSeperator = ';';
    /// <summary>
    /// Separates level entries in the encoded level-times string, e.g. "1;10,100,120|2;20,150,200";
    /// times within one entry are separated by ','.
    /// </summary>
    const char arraySeperator = '|';

    /// <summary>
    /// Serves both as the UserPrefs key suffix and as the JSON field name holding the date.
    /// </summary>
    string datePPKey = "date_";
    /// <summary>
    /// Acts as the version stamp of these settings: Overwrite accepts another instance only when
    /// its date is later, and LoadFromPlayerPrefs treats default(DateTime) as nothing saved.
    /// </summary>
    public DateTime date;

    string levelTimesPPKey = "levelTimes_";
    /// <summary>
    /// Keyed by 1-based level number; each list holds that level's times in stored order.
    /// </summary>
    public Dictionary<int, List<float>> levelTimes;
    string adLocationsPPKey = "adLocations_";
    /// <summary>
    /// Used only as the JSON field naming the location; UserPrefs keys carry the location as its
    /// enum text instead.
    /// </summary>
    string adLocationsNamePPKey = "_name";
    /// <summary>
    /// These suffixes follow the location name in UserPrefs keys, e.g. prefix + "adLocations_" +
    /// "PlayerDeath" + "_cooldown", and all except "_lastDate" are also the field names of each
    /// JSON ad entry.
    /// </summary>
    string adLocationEnabledPPKey = "_enabled";
    string adLocationCooldownPPKey = "_cooldown";
    string adLocationDelayPPKey = "_delay";
    string adLocationTypePPKey = "_type";
    string adLocationLastDateShownPPKey = "_lastDate";
    public Dictionary<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation> adLocations;
    string notificationsPPKey = "notifications_"; //this is also used in the JSON encoding
    /// <summary>
    /// Field names inside each JSON notification entry; stored notifications are written with
    /// Notification.Encode instead, so these never appear in UserPrefs keys.
    /// </summary>
    string notificationsNameJSONKey = "_name";
    string notificationsCooldownsJSONKey = "_cooldowns";
    string notificationsDailyLimitJSONKey = "_dailyLimit";
    string notificationsRewardJSONKey = "_reward";
    public Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification> notifications;
    /// <summary>
    /// Followed by the product enum name to form one UserPrefs key per product; the stored value is
    /// the price string as given.
    /// </summary>
    string productPriceKeyPrefix = "productPrices_";
    public Dictionary<IAPManager.ProductIdsInternal, string> productPrices;
    /// <summary>
    /// Kept separate from the JSON key below although the text is the same, so either can change
    /// without affecting the other.
    /// </summary>
    string livesForRecordPPKey = "livesForRecord";
    string livesForRecordJSONKey = "livesForRecord";
    public int livesForRecord;


    /// <summary>
    /// Leaves prefix empty, so keys are used without any prefix.
    /// </summary>
    public EconomyVariableSettings()
    {
    }


    public EconomyVariableSettings(string keyPrefix)
    {
        prefix = keyPrefix;
    }


    /// <summary>
    /// Clears the date to default(DateTime) and drops the dictionaries while livesForRecord keeps
    /// its value; the save methods skip null sections, so a save after this writes only the date
    /// and livesForRecord.
    /// </summary>
    public void Reset()
    {
        date = new DateTime();
        levelTimes = null;
        adLocations = null;
        productPrices = null;
        notifications = null;
    }

    #region JSON Settings
    /// <summary>
    /// Return this object encoded into a JSON string
    /// </summary>
    public string ToJson()
    {

        string json = Json.encode(this);
        // Logs the full encoded text on every call, unlike LoadJson whose logging is opt-in.
        Debug.Log("ToJson:\n" + json);
        return json;
    }


    /// <summary>
    /// Loads the variable settings from the Json string into this instance
    /// </summary>
    /// <returns><c>true</c>, if json was loaded, <c>false</c> otherwise.</returns>
    /// <param name="encodedJson">Encoded json.</param>
    public bool LoadJson(string encodedJson, bool log = false)
    {
        // Only date and levelTimes are cleared up front; adLocations, notifications and
        // livesForRecord keep their previous values until their own section is reached, so a
        // failure part way leaves a mix of new, cleared and old fields.
        date = new DateTime();
        levelTimes = null;

        // A null decode result ends the load with false rather than throwing.
        object jsonObject = Json.decode(encodedJson);

        if (jsonObject == null)
        {
            if(log) Debug.Log("Failed decoding json!");
            return false;
        }

        // The top-level value must be a JSON object; an array or scalar makes the cast give null
        // and the load fails.
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;


        if (jsonDict == null)
        {
            if (log) Debug.Log("json response is null!");
            return false;
        }

        // Sections are required in the order date, level times, ad locations, notifications, lives
        // for record; the first missing or invalid one returns false and later ones are not read.
        if (jsonDict.ContainsKey(datePPKey))
        {
            // The value is cast straight to string, so it must be a JSON string that
            // DateTime.TryParse accepts.
            if (!DateTime.TryParse((string)jsonDict[datePPKey], out date))
            {
                if (log) Debug.Log("Could not parse date");
                return false;
            }
        }
        else
        {
            if (log) Debug.Log("Could not parse date");
            return false;
        }



        if (log) Debug.Log("Decoding " + levelTimesPPKey);
        if (!jsonDict.ContainsKey(levelTimesPPKey))
        {
            if (log) Debug.Log("Could not load " + levelTimesPPKey);
            return false;
        }
        object sectionJsonData = jsonDict[levelTimesPPKey];

        // The section must be a JSON object whose keys are level numbers as strings and whose
        // values are arrays of numbers.
        Dictionary<string, object> levelTimesDict = sectionJsonData as Dictionary<string, object>;
        if (levelTimesDict == null)
        {
            if (log) Debug.Log("Could not load " + levelTimesPPKey);
            return false;
        }

        levelTimes = new Dictionary<int, List<float>>();
        // Every level from 1 to Globals.levelsCount is first filled with the defaults from
        // EconomySettings.timesForLevel, so the JSON only needs to list levels whose times differ.
        for (int levelNumber = 1; levelNumber <= Globals.levelsCount; levelNumber++)
        {
            levelTimes[levelNumber] = new List<float>();

            foreach (float time in EconomySettings.timesForLevel[levelNumber])
            {
                levelTimes[levelNumber].Add(time); //add the default setting                
            }
        }

        foreach(KeyValuePair<string, object> level in levelTimesDict)
        {
            // JSON object keys are always strings, so the level number is parsed back to int; a
            // key outside 1..levelsCount still adds an entry.
            int levelNumber = Int32.Parse(level.Key);
            List<object> jsonTimeArray = level.Value as List<object>;
            List<float> levelTimeList = new List<float>();
            foreach (object time in jsonTimeArray)
            {
                // Numbers go through ToString and then float.Parse, so whatever numeric type the
                // decoder produced is accepted.
                levelTimeList.Add(float.Parse(time.ToString()));
            }

            if (levelTimeList == null)
            {
                if (log) Debug.Log("no level times for " + levelNumber);
                return false;
            }
            // Replaces the default list wholesale, e.g. defaults [10,100,120] and JSON [50] leave
            // that level with just [50]; nothing is padded from defaults.
            levelTimes[levelNumber] = levelTimeList;
        }



        if (log) Debug.Log("Decoding " + adLocationsPPKey);
        if (!jsonDict.ContainsKey(adLocationsPPKey))
        {
            if (log) Debug.Log("Could not load " + adLocationsPPKey);
            return false;
        }
        sectionJsonData = jsonDict[adLocationsPPKey];

        // The field itself is passed as the out argument, so after a failed parse adLocations is
        // null.
        if (!TryParseAdLocations(sectionJsonData, out adLocations, log))
        {
            if (log) Debug.Log("Could not parse " + adLocationsPPKey);
            return false;
        }

        if (log) Debug.Log("Decoding " + notificationsPPKey);
        if (!jsonDict.ContainsKey(notificationsPPKey))
        {
            if (log) Debug.Log("Could not load " + notificationsPPKey);
            return false;
        }
        sectionJsonData = jsonDict[notificationsPPKey];

        // As with ad locations, the notifications field is null after a failed parse.
        if (!TryParseNotifications (sectionJsonData, out notifications, log))
        {
            if (log) Debug.Log("Could not parse " + notificationsPPKey);
            return false;
        }



        if (log) Debug.Log("Decoding " + livesForRecordJSONKey);
        if (!jsonDict.ContainsKey(livesForRecordJSONKey))
        {
            if (log) Debug.Log("Could not load " + livesForRecordJSONKey);
            return false;
        }
        sectionJsonData = jsonDict[livesForRecordJSONKey];

        // Parsed from the value's text so that a number decoded as any numeric type, or a numeric
        // string, is accepted.
        if (!int.TryParse(sectionJsonData.ToString(), out livesForRecord))
        {
            if (log) Debug.Log("Could not parse " + livesForRecordJSONKey);
            return false;
        }

        return true;
    }
   

    /// <summary>
    /// Creates an instance of a settings object from the Json string passed in
    /// </summary>
    public static EconomyVariableSettings LoadFromJson(string keyPrefix, string encodedJson, bool log = false)
    {
        // Returns null rather than a partly filled instance whenever LoadJson fails.
        EconomyVariableSettings settings = new EconomyVariableSettings(keyPrefix);

        if (settings.LoadJson(encodedJson, log))
        {
            return settings;
        }

        return null;
    }

    public bool Overwrite(EconomyVariableSettings newSettings)
    {
        // A null input, or merging an instance with itself, changes nothing and returns false.
        if (newSettings == null || this == newSettings)
        {
            return false;
        }

        // Rejected before any field changes when this date is the same or later, so incoming
        // settings must carry a strictly later date.
        if (this.date.CompareTo(newSettings.date) >= 0)
        {
            //this prevents server settings overriding locally adjusted settings
            return false;
        }

        if (date != newSettings.date)
        {
            date = newSettings.date;
        }
        if (newSettings.levelTimes != null)
        {
            // Copies the mapping into a new dictionary, but each List<float> is the same object as
            // in newSettings, so later edits to a list are seen by both instances.
            levelTimes = new Dictionary<int, List<float>>(newSettings.levelTimes);
        }
        if (newSettings.productPrices != null)
        {
            // Prices are replaced as a whole; an incoming null leaves the current prices in place.
            productPrices = new Dictionary<IAPManager.ProductIdsInternal, string>(newSettings.productPrices);
        }


        // Ad locations are merged rather than replaced, so locations present only in this instance
        // are kept.
        if (newSettings.adLocations != null)
        {
            if (adLocations == null)
            {
                adLocations = new Dictionary<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation>();
            }

            foreach (KeyValuePair<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation> kvp in newSettings.adLocations)
            {
                if (adLocations.ContainsKey(kvp.Key))
                {
                    // Takes the incoming settings but keeps this instance's lastDateShown, so the
                    // local record of when an ad last appeared survives an update; JSON-loaded
                    // locations carry no such date.
                    adLocations[kvp.Key] = new Teltavex.AdManager.AdLocation(
                        kvp.Value.enabled,
                        kvp.Value.cooldown,
                        kvp.Value.appFocusDelay,
                        kvp.Key,
                        kvp.Value.type,
                        adLocations[kvp.Key].lastDateShown);
                }
                else
                {
                    // A location new to this instance takes the incoming object itself.
                    adLocations.Add(kvp.Key, kvp.Value);
                }
            }
        }

        if (newSettings.notifications != null)
        {
            if (notifications == null)
            {
                notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();
            }

            foreach (KeyValuePair<NotificationsManager.NotificationName, NotificationsManager.Notification> kvp in newSettings.notifications)
            {
                if (notifications.ContainsKey(kvp.Key))
                {
                    // Existing notifications are updated in place by Notification.Overwrite, so
                    // the dictionary keeps the same Notification objects.
                    notifications[kvp.Key].Overwrite(kvp.Value);
                }
                else
                {
                    // A notification name new to this instance takes the incoming object itself.
                    notifications.Add(kvp.Key, kvp.Value);
                }
            }
        }


        // Copied without any check, unlike the dictionary fields above.
        livesForRecord = newSettings.livesForRecord;
        // True means the newer settings were merged in.
        return true;
    }
    #endregion



    #region PlayerPrefs Settings
    /// <summary>
    /// Returns false if defaults needed
    /// When calling, use the ability to fallback to settings defaults unless you want to fullback to online cached settings
    /// </summary>
    public bool LoadFromPlayerPrefs(bool useDefaults = true)
    {
        string prefKey = prefix + datePPKey;
        // The date is read first: with useDefaults false, a default(DateTime) result means nothing
        // was saved under this prefix and the method returns before any other field is touched.
        date = UserPrefs.getDate(prefKey);
        if (date == new DateTime() && !useDefaults)
        {
            return false;
        }

        // Each loader below fills missing entries from defaults, so the instance is complete even
        // when only the date was saved.
        LoadLevelTimes_CustomEncoding();
        LoadProductPrices();
        LoadAdLocations();
        LoadNotifications();

        prefKey = prefix + livesForRecordPPKey;
        // EconomySettings.livesForRecord is passed as the value to use when the key is absent.
        livesForRecord = UserPrefs.getInt(prefKey, EconomySettings.livesForRecord);

        return true;
    }


    void LoadLevelTimes_CustomEncoding()
    {

        // The whole level-times table is one string in the format written by
        // SaveLevelTimes_CustomEncoding; the empty default marks it as absent.
        string encodedTimes = UserPrefs.getString(prefix + levelTimesPPKey, "");

        // An existing dictionary is reused and entries are added to it; a new one is made only
        // when the field is null.
        if (levelTimes == null)
        {
            levelTimes = new Dictionary<int, List<float>>();            
        }

        int levelNumber;
        int i;
        int levelsCount = Globals.levelsCount;
        int timesPerLevel = EconomySettings.timesCountForEachLevel;
        List<float> timesList;

        // With nothing saved, each level 1..levelsCount gets its first timesPerLevel defaults,
        // e.g. levelsCount 3 and timesPerLevel 3 give keys 1, 2 and 3 with three times each.
        if (encodedTimes == null || encodedTimes == String.Empty || encodedTimes == "")
        {

            for(levelNumber = 0; levelNumber < levelsCount; levelNumber++)
            {
                timesList = new List<float>();
                for(i = 0; i < timesPerLevel; i++)
                {
                    // Defaults are indexed by 1-based level number, hence levelNumber + 1.
                    timesList.Add(EconomySettings.timesForLevel[levelNumber + 1][i]); //load defaults
                }

                levelTimes.Add(levelNumber + 1, timesList);

            }

            return;
        }

        // For a non-empty string Split returns at least one element, even when no '|' is present.
        string[] levelTimesEncoded = encodedTimes.Split(arraySeperator);

        if(levelTimesEncoded != null && levelTimesEncoded.Length > 0) //there are saved times
        {
            string[] timesEncoded;
            List<float> levelTimeList;
            string[] timeStringList;

            for(i = 0; i < levelTimesEncoded.Length; i++)
            {
                timesEncoded = levelTimesEncoded[i].Split(valueSeperator);
                // An entry must split into exactly a key and a time list; entries with no ';' or
                // with more than one are skipped without error.
                if(timesEncoded != null && timesEncoded.Length == 2){ //You can have more than one value

                    //first get the Key
                    levelNumber = Int32.Parse(timesEncoded[0]);
                    levelTimeList = new List<float>();

                    // e.g. "4;10,100,120" gives level 4 the list [10, 100, 120].
                    timeStringList =  timesEncoded[1].Split(',');
                    for(int t = 0; t < timeStringList.Length; t++)
                    {                        
                        // Invariant culture matches how the saver formats the numbers, so '.' is
                        // the decimal point whatever the device locale.
                        levelTimeList.Add(float.Parse(timeStringList[t], System.Globalization.CultureInfo.InvariantCulture));
                    }

                    levelTimes.Add(levelNumber, levelTimeList);

                }
            }

            //in case levelTimesEncoded.Length < Globals.levelsCount, need to add default times

            for(int n = levelTimesEncoded.Length; n < Globals.levelsCount; n++)
            {
                // Levels after the count of saved entries get defaults, which lines up when the
                // saved entries are levels 1 to N; e.g. two saved entries with levelsCount 5 give
                // levels 3, 4 and 5 their defaults.
                levelTimeList = new List<float>();
                for (int t = 0; t < timesPerLevel; t++)
                {
                    levelTimeList.Add(EconomySettings.timesForLevel[n + 1][t]); //load defaults
                }

                levelTimes.Add(n + 1, levelTimeList);

            }
        }
    }


    void LoadProductPrices()
    {
        string prefKey = "";
        string prefVal = "";

        // Rebuilt on every load, with one entry per product enum value except None.
        productPrices = new Dictionary<IAPManager.ProductIdsInternal, string>();

        foreach (IAPManager.ProductIdsInternal productName in Enum.GetValues(typeof(IAPManager.ProductIdsInternal)))
        {
            if (productName == IAPManager.ProductIdsInternal.None)
                continue;

            prefKey = prefix + productPriceKeyPrefix + productName.ToString();

            // After an application version change stored prices are ignored and IAPManager's
            // localized price is used for every product.
            if(Economy.applicationVersionChanged)
            {
                //if app version changed, load the default prices
                prefVal = IAPManager.GetLocalizedPrice(productName);
            }
            else
            {
                // Otherwise the stored string is used, with IAPManager's localized price passed as
                // the value for a missing key.
                prefVal =  UserPrefs.getString(prefKey, IAPManager.GetLocalizedPrice(productName));
            }
            

            productPrices.Add(productName, prefVal);
        }
    }


    void LoadAdLocations()
    {
        // Rebuilt on every load, so the skipped locations (None, Notifications, LowLives) are
        // absent from the result even if an earlier load or merge had added them.
        adLocations = new Dictionary<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation>();

        bool enabled;
        int cooldown;
        int appFocusDelay;
        Teltavex.AdManager.InterstitialAdType type;
        DateTime lastDateShown;

        foreach (Teltavex.AdManager.AdLocationName loc in Enum.GetValues(typeof(Teltavex.AdManager.AdLocationName)))
        {
            switch (loc)
            {
                case Teltavex.AdManager.AdLocationName.None:
                    // continue inside the switch moves on to the next enum value.
                    continue;
                case Teltavex.AdManager.AdLocationName.Notifications:
                case Teltavex.AdManager.AdLocationName.LowLives: 
                // these are dynamic ads whose settings are not editable via LevelBall settings
                // therefore they should not be updated via app load
                    continue;
                default:
                    // load default values (also loaded into ads when instantiated in the scene)
                    // override with prefs
                    cooldown = UserPrefs.getInt(prefix + adLocationsPPKey + loc.ToString() + adLocationCooldownPPKey, -1);
                    if (cooldown != -1)
                    {
                        enabled = UserPrefs.getBool(prefix + adLocationsPPKey + loc.ToString() + adLocationEnabledPPKey, false);
                        //InterstitialAdType.InfoOnly is ok because at level start we check if provider is not null
                        type = (Teltavex.AdManager.InterstitialAdType)UserPrefs.getInt(prefix + adLocationsPPKey + loc.ToString() + adLocationTypePPKey, -1);
                        lastDateShown = UserPrefs.getDate(prefix + adLocationsPPKey + loc.ToString() + adLocationLastDateShownPPKey);
                        // A missing delay key gives -1, which is passed to AdLocation as is.
                        appFocusDelay = UserPrefs.getInt(prefix + adLocationsPPKey + loc.ToString() + adLocationDelayPPKey, -1);
                        //overwrite the copy here, leave the default untouched for other instantiation can happen anywhere after the checks above are passed
                        if (!adLocations.ContainsKey(loc))
                        {
                            // Built from the same keys that SaveAdLocations writes.
                            adLocations.Add(loc, new Teltavex.AdManager.AdLocation(enabled, cooldown, appFocusDelay, loc, type, lastDateShown));
                        }
                        else
                        {
                            adLocations[loc] = new Teltavex.AdManager.AdLocation(enabled, cooldown, appFocusDelay, loc, type, lastDateShown);
                        }
                    }
                    else
                    {
                        if (!adLocations.ContainsKey(loc))
                        {
                            // With no saved cooldown, the location's entry from
                            // AdManager.defaultAdLocations is used.
                            adLocations.Add(loc, Teltavex.AdManager.defaultAdLocations[loc]);
                        }
                        else
                        {
                            adLocations[loc] = Teltavex.AdManager.defaultAdLocations[loc];
                        }
                    }
                    break;
            }
            
        }
    }


    void LoadNotifications()
    {
        // Rebuilt on every load; every enum value except None gets an entry, either decoded from
        // prefs or a default.
        notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();
        string key;
        string encodedNotification;

        foreach (NotificationsManager.NotificationName name in Enum.GetValues(typeof(NotificationsManager.NotificationName)))
        {
            if (name == NotificationsManager.NotificationName.None)
                continue;

            bool useDefault = true;
            key = prefix + notificationsPPKey + name.ToString();
            // Key existence decides whether decoding is tried, so even an empty stored string goes
            // through Decode.
            if (UserPrefs.HasKey(key))
            {
                encodedNotification = UserPrefs.getString(key);
                if (!notifications.ContainsKey(name))
                {
                    // A blank Notification is created for Decode to fill; if Decode fails, the
                    // blank is replaced below by the default.
                    notifications.Add(name, new NotificationsManager.Notification());
                }
                else
                {
                    Debug.Log("LoadNotifications: notification already exists for key: " + key);
                }

                // Decode is the counterpart of the Notification.Encode call in SaveNotifications.
                if (notifications[name].Decode(encodedNotification))
                {
                    useDefault = false;
                }
                else
                {
                    Debug.Log("LoadNotifications: notification decoding failed for key: " + key);
                }
            }

            if (useDefault)
            {
                if (!notifications.ContainsKey(name))
                {
                    // The default object itself is stored, not a copy, so changes made through
                    // this dictionary also show in NotificationsManager.defaultNotifications.
                    notifications.Add(name, NotificationsManager.defaultNotifications[name]);
                }
                else
                {
                    notifications[name] = NotificationsManager.defaultNotifications[name];
                }

                switch (name)
                {
                    case NotificationsManager.NotificationName.DailyReward:
                        // Only a DailyReward that fell back to its default gets lastCompleted set
                        // to the current UTC time, and since that default object is stored
                        // directly the stamp also lands on defaultNotifications[DailyReward]; a
                        // decoded DailyReward keeps whatever Decode restored.
                        notifications[name].lastCompleted = DateTime.UtcNow;
                        break;
                    default:
                        break;
                }

                            
            }
        }

        


    }

    void LoadSpecialOffers()
    {
    }

    /// <summary>
    /// Saves this object to PlayerPrefs, overwriting if it was already saved already
    /// </summary>
    public void SaveToPlayerPrefs()
    {
        // Written under the key LoadFromPlayerPrefs checks first, so once a non-default date is
        // saved, a load with useDefaults false gets past that check.
        UserPrefs.setDate(prefix + datePPKey, date);

        //format = {0: "1,4,5" | 1: "min,nor,max"} //'|' seperates the values, min,nor,max are 10,100,120
                                                   //';' seperates value from key
                                                   //',' seperates the individual times that are now lists of floats

        SaveLevelTimes_CustomEncoding();

        // Each section writes under its own key names, so the order of these calls does not change
        // what is stored.
        SaveAdLocations();
        SaveNotifications();
        SaveProductPrices();

        // Saved unconditionally, unlike the dictionary sections, which are skipped when null.
        UserPrefs.setInt(prefix + livesForRecordPPKey, livesForRecord);
    }

    void SaveLevelTimes()
    {
        if (levelTimes == null)
        {
            return;
        }

        char tagSeperator = '_';

        StringBuilder sb = new StringBuilder();
        int pos = 0; //place in the string builder to return to

        sb.Append(prefix);
        sb.Append(levelTimesPPKey);
        foreach (KeyValuePair<int, List<float>> kvp in levelTimes)
        {
            pos = sb.Length;

            sb.Append((kvp.Key - 1).ToString());
            sb.Append(tagSeperator);

            for (int i = 0; i < kvp.Value.Count; i++)
            {
                sb.Append(i.ToString());
                UserPrefs.setFloat(sb.ToString(), kvp.Value[i]);
                sb.Length -= i.ToString().Length;
            }
            sb.Length = pos; //reset the length when done writing all values for this level
        }

    }
    /// <summary>
    /// Uses simple string parsing to encode the level key value pairs
    /// </summary>
    void SaveLevelTimes_CustomEncoding()
    {
        // With nothing to save, the stored string is left as it is rather than cleared.
        if (levelTimes == null || levelTimes.Count == 0)
            return; 

        // e.g. {1: [10, 100, 120], 2: [5.5]} becomes "1;10,100,120|2;5.5"; levels appear in
        // dictionary enumeration order.
        StringBuilder sb = new StringBuilder();
        List<float> timesList;

        foreach (KeyValuePair<int, List<float>> kvp in levelTimes)
        {
            sb.Append(kvp.Key.ToString());
            sb.Append(valueSeperator);

            timesList = kvp.Value;
            for (int t = 0; t < timesList.Count; t++)
            {
                // Invariant culture keeps '.' as the decimal point, so it never clashes with the
                // ',' between times and parses back with the same culture in the loader.
                sb.Append(timesList[t].ToString(System.Globalization.CultureInfo.InvariantCulture));
                sb.Append(',');
            }

            // Drops the comma after this level's last time.
            sb.Length -= 1;//remove last comma

            sb.Append(arraySeperator);
        }

        // Drops the '|' after the last level; the Count check above guarantees at least one level
        // was appended.
        sb.Length -= 1; //remove the last '|'

        UserPrefs.setString(prefix + levelTimesPPKey, sb.ToString());
    }


    void SaveAdLocations()
    {
        if (adLocations == null)
            return;

        StringBuilder sb = new StringBuilder();
        sb.Append(prefix);
        sb.Append(adLocationsPPKey);

        // Marks the end of prefix + "adLocations_"; each location appends its name, then each
        // field suffix in turn is appended and trimmed back off.
        int pos = sb.Length;

        foreach (KeyValuePair<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation> kvp in adLocations)
        {
            //Enabled
            sb.Append(kvp.Key.ToString());
            sb.Append(adLocationEnabledPPKey);
            // e.g. the key prefix + "adLocations_PlayerDeath_enabled".
            UserPrefs.setBool(sb.ToString(), kvp.Value.enabled);
            sb.Length -= adLocationEnabledPPKey.Length;

            //Cooldown
            sb.Append(adLocationCooldownPPKey);
            UserPrefs.setInt(sb.ToString(), kvp.Value.cooldown);
            sb.Length -= adLocationCooldownPPKey.Length;

            //Delay
            sb.Append(adLocationDelayPPKey);
            UserPrefs.setInt(sb.ToString(), kvp.Value.appFocusDelay);
            sb.Length -= adLocationDelayPPKey.Length;

            //Type
            sb.Append(adLocationTypePPKey);
            // The enum is stored as its integer value, which LoadAdLocations casts back.
            UserPrefs.setInt(sb.ToString(), (int)kvp.Value.type);
            sb.Length -= adLocationTypePPKey.Length;

            //LastShownDate
            sb.Append(adLocationLastDateShownPPKey);
            UserPrefs.setDate(sb.ToString(), kvp.Value.lastDateShown);
            sb.Length -= adLocationLastDateShownPPKey.Length;

            //set back
            sb.Length = pos;
        }
    }


    void SaveNotifications()
    {
        if (notifications == null)
            return;

        //strings to store key and encoded value
        string key;
        string encNotification;

        foreach (KeyValuePair<NotificationsManager.NotificationName, NotificationsManager.Notification> kvp in notifications)
        {
            key = prefix + notificationsPPKey + kvp.Key.ToString();
            // Each notification is stored as the single string from Encode, which
            // LoadNotifications reads back with Decode.
            encNotification = kvp.Value.Encode();
            UserPrefs.setString(key, encNotification);
        }
    }

    void SaveProductPrices()
    {

        if (productPrices == null)
            return;

        StringBuilder sb = new StringBuilder();
        sb.Append(prefix);
        sb.Append(productPriceKeyPrefix);

        int pos = sb.Length;

        foreach (KeyValuePair<IAPManager.ProductIdsInternal, string> kvp in productPrices)
        {
            // None is skipped, as in LoadProductPrices.
            if (kvp.Key == IAPManager.ProductIdsInternal.None)
                continue;


            sb.Append(kvp.Key.ToString());

            // The key is prefix + "productPrices_" + the product name.
            UserPrefs.setString(sb.ToString(), kvp.Value);

            //set back
            sb.Length = pos;
        }
    }

    /// <summary>
    /// Deletes the application data from PlayerPrefs
    /// </summary>
    public void DeleteFromPlayerPrefs()
    {

        // Per-item keys are rebuilt from the current fields, so a section whose dictionary is null
        // has none of its per-item keys deleted.
        int levelsCount = Globals.levelsCount;
        int timesPerLevel = EconomySettings.timesCountForEachLevel;

        UserPrefs.DeleteKey(prefix + datePPKey);

        // Clears per-time keys of the form prefix + "levelTimes_" + index + "_" + slot with
        // 0-based numbers, e.g. "levelTimes_0_2"; the single encoded key is removed after.
        for (int n = 0; n < levelsCount; n++)
        {
            for (int t = 0; t < timesPerLevel; t++)
            {
                UserPrefs.DeleteKey(prefix + levelTimesPPKey + n.ToString() + '_' + t.ToString());
            }
        }

        UserPrefs.DeleteKey(prefix + levelTimesPPKey);


        if (productPrices != null)
        {
            foreach (KeyValuePair<IAPManager.ProductIdsInternal, string> kvp in productPrices)
            {
                if (kvp.Key == IAPManager.ProductIdsInternal.None)
                    continue;

                UserPrefs.DeleteKey(prefix + productPriceKeyPrefix + kvp.Key.ToString());
            }
        }

        if (adLocations != null)
        {
            foreach (KeyValuePair<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation> kvp in adLocations)
            {
                // Location names and suffixes match those used by SaveAdLocations.
                UserPrefs.DeleteKey(prefix + adLocationsPPKey + kvp.Key.ToString() + adLocationEnabledPPKey);
                UserPrefs.DeleteKey(prefix + adLocationsPPKey + kvp.Key.ToString() + adLocationCooldownPPKey);
                UserPrefs.DeleteKey(prefix + adLocationsPPKey + kvp.Key.ToString() + adLocationTypePPKey);
                UserPrefs.DeleteKey(prefix + adLocationsPPKey + kvp.Key.ToString() + adLocationLastDateShownPPKey);
            }

        }

        if (notifications != null)
        {
            foreach (KeyValuePair<NotificationsManager.NotificationName, NotificationsManager.Notification> kvp in notifications)
            {
                UserPrefs.DeleteKey(prefix + notificationsPPKey + kvp.Key.ToString());
            }
        }


        // Flushes the deletions.
        UserPrefs.Save();
    }
    #endregion

    /// <summary>
    /// Returns a new array, so callers can change it without affecting levelTimes; null when there
    /// is no table or the level number (1-based) is absent.
    /// </summary>
    public float[] GetTimesForLevel(int levelNumber)
    {
        if (levelTimes == null || !levelTimes.ContainsKey(levelNumber))
        {
            return null;
        }

        return levelTimes[levelNumber].ToArray();
    }


    /// <summary>
    /// Expects a JSON array of objects, each with "_name", "_enabled", "_cooldown", "_delay" and
    /// "_type", and any bad entry fails the whole list. The out parameter shadows the field, and
    /// because LoadJson passes the field itself, the failure paths set the field to null.
    /// </summary>
    bool TryParseAdLocations(object obj, out Dictionary<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation> adLocations, bool log = false)
    {
        adLocations = new Dictionary<Teltavex.AdManager.AdLocationName, Teltavex.AdManager.AdLocation>();

        if (obj == null)
        {
            if (log) Debug.Log("Data is null");
            adLocations = null;
            return false;
        }
        List<object> jsonList = obj as List<object>;

        if (jsonList == null)
        {
            if (log) Debug.Log("Could not cast to object list");
            adLocations = null;
            return false;
        }

        int adsParsed = 0;
        // Casts and Int32.Parse can throw on wrong JSON types; the catch below turns any exception
        // into a null result and false.
        try { 
        foreach (object val in jsonList)
        {

            Dictionary<string, object> dict = val as Dictionary<string, object>;
            if (dict == null)
            {
                if (log) Debug.Log("Could not cast to dict");
                adLocations = null;
                return false;
            }


            if (!dict.ContainsKey(adLocationsNamePPKey))
            {
                if (log) Debug.Log("Could not find " + adLocationsNamePPKey + " key");
                adLocations = null;
                return false;
            }
            string adLocationName = ((string)dict[adLocationsNamePPKey]);
            Teltavex.AdManager.AdLocationName name = Teltavex.AdManager.AdLocationName.None;

            // Only BackToMenu, PlayerDeath and LevelReset are accepted from JSON; any other name,
            // including Notifications and LowLives, fails the whole parse.
            if (adLocationName == Teltavex.AdManager.AdLocationName.BackToMenu.ToString())
            {
                name = Teltavex.AdManager.AdLocationName.BackToMenu;
            }
            else if (adLocationName == Teltavex.AdManager.AdLocationName.PlayerDeath.ToString())
            {
                name = Teltavex.AdManager.AdLocationName.PlayerDeath;
            }
            else if (adLocationName == Teltavex.AdManager.AdLocationName.LevelReset.ToString())
            {
                name = Teltavex.AdManager.AdLocationName.LevelReset;
            }

            if (name == Teltavex.AdManager.AdLocationName.None)
            {
                if (log) Debug.Log(adLocationName + " is not a valid ad location name");
                adLocations = null;
                return false;
            }

            //End parse locationName********************************************************


            //Parse adLoctEnabled**********************************************************
            if (!dict.ContainsKey(adLocationEnabledPPKey))
            {
                adLocations = null;
                return false;
            }

            // Direct cast, so the value must be a JSON boolean.
            bool enabled = (bool)(dict[adLocationEnabledPPKey]);


            //Parse adLoctCooldown**********************************************************
            if (!dict.ContainsKey(adLocationCooldownPPKey))
            {
                adLocations = null;
                return false;
            }
            // Parsed from text, so a number of any decoded numeric type or a numeric string is
            // accepted; a fractional value throws and is caught below.
            int cooldown = Int32.Parse(dict[adLocationCooldownPPKey].ToString());


            //Parse adLoctAppDelay**********************************************************
            if (!dict.ContainsKey(adLocationDelayPPKey))
            {
                adLocations = null;
                return false;
            }
            int appFocusDelay = Int32.Parse(dict[adLocationDelayPPKey].ToString());


            //Parse adLoctType**********************************************************
            if (!dict.ContainsKey(adLocationTypePPKey))
            {
                adLocations = null;
                return false;
            }
            Teltavex.AdManager.InterstitialAdType type = (Teltavex.AdManager.InterstitialAdType)Int32.Parse(dict[adLocationTypePPKey].ToString());


            if (!adLocations.ContainsKey(name))
            {
                // No last-shown date comes from JSON, so the constructor's own default applies;
                // Overwrite keeps the local date for locations that already exist.
                adLocations.Add(name, new Teltavex.AdManager.AdLocation(enabled, cooldown, appFocusDelay, name, type));
            }
            else
            {
                // A repeated name replaces the earlier entry, so the last one in the list wins.
                adLocations[name] = new Teltavex.AdManager.AdLocation(enabled, cooldown, appFocusDelay, name, type);
            }

            adsParsed++;

        }
        }catch(Exception e)
        {
            if (log) Debug.Log("Could not parse " + e.Message);
            adLocations = null;
            return false;
        }

        // adsParsed counts entries, including repeated names, so it can exceed the dictionary
        // size.
        if (log) Debug.Log("Parsed " + adsParsed + " ad locations settings");

        return true;
    }

    bool TryParseNotifications(object obj, out Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification> notifications, bool log = false)
    {
        // Follows the same shape rules as TryParseAdLocations: a JSON array of objects, where any
        // bad entry fails the whole list and leaves the out value null.
        notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();

        if (obj == null)
        {
            if (log) Debug.Log("Data is null");
            notifications = null;
            return false;
        }

        List<object> jsonList = obj as List<object>;

        if (jsonList == null)
        {
            if (log) Debug.Log("Could not cast to object list");
            notifications = null;
            return false;
        }

        int notificationsParsed = 0;
        try
        {
            foreach (object val in jsonList)
            {
                Dictionary<string, object> dict = val as Dictionary<string, object>;
                if (dict == null)
                {
                    if (log) Debug.Log("Could not cast to dict");
                    notifications = null;
                    return false;
                }


                if (!dict.ContainsKey(notificationsNameJSONKey))
                {
                    if (log) Debug.Log("Could not find " + notificationsNameJSONKey + " key");
                    notifications = null;
                    return false;
                }

                string notificationName = ((string)dict[notificationsNameJSONKey]);
                NotificationsManager.NotificationName name = NotificationsManager.NotificationName.None;
                // Unlike ad locations, any NotificationName member matches, by its exact
                // case-sensitive name.
                foreach (NotificationsManager.NotificationName notify in Enum.GetValues(typeof(NotificationsManager.NotificationName)))
                {
                    if (notificationName == notify.ToString())
                    {
                        name = notify;
                        break;
                    }
                }

                if (name == NotificationsManager.NotificationName.None)
                {
                    if (log) Debug.Log(notificationName + " is not a valid notification name");
                    notifications = null;
                    return false;
                }

                if (!dict.ContainsKey(notificationsCooldownsJSONKey))
                {
                    if (log) Debug.Log("Could not find " + notificationsCooldownsJSONKey + " key");
                    notifications = null;
                    return false;
                }


                // Cooldowns are a JSON array of encoded time span strings.
                List<object> jsonObjectArray = dict[notificationsCooldownsJSONKey] as List<object>;
                if (jsonObjectArray == null)
                {
                    if (log) Debug.Log("Could not cast " + notificationsCooldownsJSONKey + " to object list");
                    notifications = null;
                    return false;
                }


                List<TimeSpan> _cooldowns = new List<TimeSpan>();

                foreach (object val2 in jsonObjectArray)
                {
                    TimeSpan _cool;
                    // Each element is decoded by DecodeTimeSpan; a non-string element becomes null
                    // through the as cast and is passed on as null.
                    if (!DecodeTimeSpan(val2 as string, out _cool))
                    {
                        if (log) Debug.Log("Could not decode cooldown");
                        notifications = null;
                        return false;
                    }
                    // Cooldowns keep their JSON order.
                    _cooldowns.Add(_cool);
                }

                if (!dict.ContainsKey(notificationsDailyLimitJSONKey))
                {
                    notifications = null;
                    return false;
                }

                // Daily limit and reward are parsed from text like the ad integers; a missing key
                // fails without a log message.
                int _dailyLimit = Int32.Parse(dict[notificationsDailyLimitJSONKey].ToString());


                if (!dict.ContainsKey(notificationsRewardJSONKey))
                {
                    notifications = null;
                    return false;
                }

                int _reward = Int32.Parse(dict[notificationsRewardJSONKey].ToString());


                if (!notifications.ContainsKey(name))
                {
                    notifications.Add(name, new NotificationsManager.Notification(
                        name, _cooldowns, _dailyLimit, _reward,
                        0, //instantiated notifications are never scheduled
                        0)); // and never displayed
                }
                else
                {
                    // A repeated name replaces the earlier entry.
                    notifications[name] = new NotificationsManager.Notification(
                        name, _cooldowns, _dailyLimit, _reward,
                        0, //instantiated notifications are never scheduled
                        0); // and never displayed
                }
                notificationsParsed++;

            }
        }
        catch (Exception e)
        {
            if (log) Debug.Log("Could not parse " + e.Message);
            notifications = null;
            return false;
        }

        if (log) Debug.Log("Parsed " + notificationsParsed + " notifications settings");

        return true;
    }

    #region custom encoding

    
    bool DecodeTimeSpan(string encoded, out TimeSpan timeSpan)
    {
        // Delegates to the shared Utils decoder, which reports failure through its return value.
        return Teltavex.Utils.DecodeTimeSpan(encoded, out timeSpan);
    }
    string EncodeTimeSpan(TimeSpan timeSpan)
    {

        if (timeSpan != new TimeSpan())
        {
            return Teltavex.Utils.EncodeTimeSpan(timeSpan);
        }
        else
        {
            return "";
        }
    }


    bool DecodeTimeSpanList(string encoded, out List<TimeSpan> timeSpanList)
    {
        return Teltavex.Utils.DecodeTimeSpanList(encoded, out timeSpanList, '|');
    }
    string EncodeTimeSpanList(List<TimeSpan> timeSpanList)
    {

        char timeSpanListSeperator = '|';

        return Teltavex.Utils.EncodeTimeSpanList(timeSpanList, timeSpanListSeperator);
    }
    #endregion


}
