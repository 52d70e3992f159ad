using UnityEngine;
using System.Collections.Generic;
using Teltavex;
using System.Text;

/// <summary>
/// Tracks the reward notifications and which are ready. Logs analytics when one becomes available,
/// is collected or dismissed, or when the clock was turned back.
/// </summary>
public class NotificationsManager {

    /// <summary>
    /// Enumeration to Name user notfications
    /// </summary>
    public enum NotificationName
    {
        None,
        DailyReward,
        Facebook,
        Twitter,
        RewardedAd
    }

    /// <summary>
    /// Class to save the data of Notifications
    /// an encode/decode strategy is implemented to be able to save only 1 string to the savegame instead
    /// of making various int variables (when a new member variable is added do not forget to add it to the Encode/Decode)
    /// </summary>
    public class Notification 
    {
        //The character that separates values (when encoding and decoding to and from a string)
        private const char valueSeparator = ';';
        //The character that separates array values
        private const char arraySeperator = '|';

        //member variables
        public NotificationName name;
        /// <summary>
        /// Cooldown ladder. Index 0 is used after a completion, each dismissal moves to the next
        /// entry, and the index wraps to 0 past the end.
        /// </summary>
        public List<System.TimeSpan> cooldowns;
        public int reward;
        public bool available;
        /// <summary>
        /// Index into cooldowns. IsReady puts it back to 0 when it is out of range, for example
        /// after Overwrite gave a shorter list.
        /// </summary>
        public int currentCooldown = 0;
        public int dailyCount = 0;
        /// <summary>
        /// Set from DateTime.UtcNow on every completion and dismissal. The default MinValue makes
        /// the notification ready at once.
        /// </summary>
        public System.DateTime lastCompleted;
        /// <summary>
        /// Zero or negative means no daily limit, since IsReady only checks the limit when it is
        /// above 0.
        /// </summary>
        public int dailyLimit = -1;

        //member variables for analytics
        public bool everAvailable = false;
        /// <summary>
        /// These ever flags make each "User Count" analytics event fire only once per saved
        /// notification. They are part of the save so this holds across sessions.
        /// </summary>
        public bool everCollected = false;
        public bool everClosedOnce = false;
        public bool everClosedTwice = false;
        public bool everCheated = false;

        //==============================================================
        //CONSTRUCTOR
        public Notification()
        {
            
        }
        //==============================================================

        //==============================================================
        //CONSTRUCTOR
        public Notification(NotificationName name_, List<System.TimeSpan> cooldowns_, int dailyLimit_, int reward_, int currentCooldown_ = 0, int dailyCount_ = 0)
        {
            name = name_;
            cooldowns = cooldowns_;
            dailyLimit = dailyLimit_;
            reward = reward_;
            currentCooldown = currentCooldown_;
            dailyCount = dailyCount_;
        }
        //==============================================================

        //====================================================
        //Overwrite
        public void Overwrite(Notification newNotification)
        {
            // Only the configuration is taken, and the cooldown list is shared rather than copied.
            // Saved user state (availability, cooldown index, daily count, last completion,
            // analytics flags) is kept.
            name = newNotification.name;
            cooldowns = newNotification.cooldowns;
            dailyLimit = newNotification.dailyLimit;
            reward = newNotification.reward;
        }
        //====================================================


        /// <summary>
        /// Encodes this notification data to a string (when adding new member variables don't forget to add them here too)
        /// </summary>
        /// <returns></returns>
        public string Encode()
        {
            // The field order here is the save format. Decode reads by position, so new fields go
            // only at the end and existing ones are never removed or reordered. Values must not
            // contain ';', and cooldown entries must not contain '|'.
            StringBuilder sb = new StringBuilder();
            sb.Append(name.ToString());
            sb.Append(valueSeparator);
            sb.Append(Utils.EncodeTimeSpanList(cooldowns, arraySeperator));
            sb.Append(valueSeparator);
            sb.Append(dailyLimit.ToString());
            sb.Append(valueSeparator);
            sb.Append(reward.ToString());
            sb.Append(valueSeparator);
            sb.Append(available.ToString());
            sb.Append(valueSeparator);
            sb.Append(currentCooldown.ToString());
            sb.Append(valueSeparator);
            sb.Append(dailyCount.ToString());
            sb.Append(valueSeparator);
            sb.Append(lastCompleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(valueSeparator);
            sb.Append(everAvailable.ToString());
            sb.Append(valueSeparator);
            sb.Append(everCollected.ToString());
            sb.Append(valueSeparator);
            sb.Append(everClosedOnce.ToString());
            sb.Append(valueSeparator);
            sb.Append(everClosedTwice.ToString());
            sb.Append(valueSeparator);
            sb.Append(everCheated.ToString());


            return sb.ToString();
        }

        /// <summary>
        /// Sets the values of this notification from an encoded string.
        /// Note that you can keep adding new values to the encoded string on the End. (if coupled
        /// with proper decode code. These would be backwards compatible, but you cannot remove already added values)
        /// </summary>
        /// <param name="encoded"></param>
        public bool Decode(string encoded)
        {
            // Returns false on any failure. Fields up to and including the failing one have
            // already been overwritten by then.
            if (encoded == null || encoded == string.Empty || encoded == "")
            {
                Debug.Log("Notification->Decode : encoded is empty");
                return false;
            }
            string[] values = encoded.Split(valueSeparator);
            if (values == null)
            {
                Debug.Log("Notification->Decode : values is null");
                return false;
            }

            // The first four values are mandatory. The rest are optional so older saves with fewer
            // values still load, with missing fields keeping their current values.
            int valueCounter = 0;
            if (valueCounter < values.Length)
            {
                try
                {
                    name = (NotificationName)System.Enum.Parse(typeof(NotificationName), values[valueCounter]);
                }
                catch (System.ArgumentException)
                {
                    Debug.Log("Notification->Decode : could not decode name");
                    return false;
                }
            }
            else
            {
                Debug.Log("Notification->Decode : mandatory value not found at index " + valueCounter);
                return false;
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (Utils.DecodeTimeSpanList(values[valueCounter], out cooldowns, arraySeperator) == false)
                {
                    Debug.Log("Notification->Decode : could not decode cooldowns");
                    return false;
                }
            }
            else
            {
                Debug.Log("Notification->Decode : mandatory value not found at index " + valueCounter);
                return false;
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!int.TryParse(values[valueCounter], out dailyLimit))
                {
                    Debug.Log("Notification->Decode : could not decode dailyLimit");
                    return false;
                }
            }
            else
            {
                Debug.Log("Notification->Decode : mandatory value not found at index " + valueCounter);
                return false;
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!int.TryParse(values[valueCounter], out reward))
                {
                    Debug.Log("Notification->Decode : could not decode reward");
                    return false;
                }
            }
            else
            {
                Debug.Log("Notification->Decode : mandatory value not found at index " + valueCounter);
                return false;
            }

            // From here on a missing value is not an error.
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out available))
                {
                    Debug.Log("Notification->Decode : could not decode available");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!int.TryParse(values[valueCounter], out currentCooldown))
                {
                    Debug.Log("Notification->Decode : could not decode currentCooldown");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!int.TryParse(values[valueCounter], out dailyCount))
                {
                    Debug.Log("Notification->Decode : could not decode dailyCount");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!System.DateTime.TryParse(values[valueCounter], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lastCompleted))
                {
                    Debug.Log("Notification->Decode : could not decode lastCompleted");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out everAvailable))
                {
                    Debug.Log("Notification->Decode : could not decode everAvailable");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out everCollected))
                {
                    Debug.Log("Notification->Decode : could not decode everCollected");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out everClosedOnce))
                {
                    Debug.Log("Notification->Decode : could not decode everClosedOnce");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out everClosedTwice))
                {
                    Debug.Log("Notification->Decode : could not decode everClosedTwice");
                    return false;
                }
            }
            valueCounter++;
            if (valueCounter < values.Length)
            {
                if (!bool.TryParse(values[valueCounter], out everCheated))
                {
                    Debug.Log("Notification->Decode : could not decode everCheated");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns all member variable values in a nicely formatted string (for debug purposes)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string str = "\n    Notification:";
            str += "\n\t name: " + name;
            str += "\n\t cooldowns:";
            if (cooldowns != null)
            {
                foreach (System.TimeSpan t in cooldowns) str += (t.ToString() + ", ");
            }
            else str += "NULL";
            str = str.TrimEnd(new char[] { ',', ' ' });

            str += "\n\t dailyLimit: " + dailyLimit;
            str += "\n\t reward: " + reward;
            str += "\n\t\t USER DATA:";
            str += "\n\t\t available: " + available;
            str += "\n\t\t currentCooldown: " + currentCooldown;
            str += "\n\t\t dailyCount: " + dailyCount;
            str += "\n\t\t lastCompleted: " + lastCompleted;
            str += "\n\t\t everAvailable: " + everAvailable;
            str += "\n\t\t everCollected: " + everCollected;
            str += "\n\t\t everClosedOnce: " + everClosedOnce;
            str += "\n\t\t everClosedTwice: " + everClosedTwice;
            str += "\n\t\t everCheated: " + everCheated;
            str += "\n ";

            return str;
        }

        /// <summary>
        /// The daily reward waits only 15 minutes before its first collection; after that the
        /// cooldown comes from the list. Requires a non-empty cooldowns list with currentCooldown
        /// in range.
        /// </summary>
        public System.TimeSpan GetCooldown()
        {
            if (!everCollected && name == NotificationName.DailyReward)
            {
                return System.TimeSpan.FromMinutes(15.0);
            }
            else return cooldowns[currentCooldown];
        }

        /// <summary>
        /// Returns true if this notification has passed it's cooldown period and can
        /// be used again. Also checks if this notification hit its daily limit so that it's not active.
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            // Example: with the rewarded ad's limit of 10, a dailyCount of 10 keeps it not ready
            // whatever the cooldown, until a new UTC date resets the count.
            CheckForDailyLimitReset();
            if (dailyLimit > 0 && dailyCount >= dailyLimit)
            {
                return false;
            }

            if (currentCooldown >= cooldowns.Count)
            {
                currentCooldown = 0;
            }

            // With an empty list there is no cooldown, and the notification is ready as soon as
            // the limit allows.
            if (cooldowns.Count > 0)
            {
                // Example: a rewarded ad dismissed once uses index 1, so it is ready 30 minutes
                // after the dismissal.
                if (System.DateTime.UtcNow.CompareTo(lastCompleted.Add(GetCooldown())) < 0) return false;
            }
            return true;
        }

        public string TimeUntilActive()
        {
            // Only hours, minutes and seconds are shown, so whole days are dropped: 1 day 2 h 5
            // min left reads "02:05:00". Once ready, timeLeft is negative and the parts carry a
            // minus sign.
            System.TimeSpan timeLeft = lastCompleted.Add(GetCooldown()) - System.DateTime.UtcNow;
            string output = timeLeft.Hours.ToString("00") + ":" + timeLeft.Minutes.ToString("00") + ":" + Mathf.Floor(timeLeft.Seconds).ToString("00");
            return output;
        }

        //===========================================================================
        //Complete
        public void Complete()
        {
            available = false;
            // The reset must run before the increment, so the first completion on a new UTC date
            // counts as 1 instead of adding to the previous day's total.
            CheckForDailyLimitReset();
            dailyCount++;
            lastCompleted = System.DateTime.UtcNow;

            // Completing sends the ladder back to the first, shortest cooldown.
            currentCooldown = 0;
        }
        //===========================================================================

        //===========================================================================
        //Dismiss
        public void Dismiss()
        {
            available = false;
            // Dismissals do not count toward the daily limit. With Facebook's 2, 3 and 7 days, the
            // first dismissal waits 3 days, the second 7, and the third wraps back to 2.
            currentCooldown++;
            if (currentCooldown >= cooldowns.Count)
            {
                currentCooldown = 0;
            }
            // The chosen cooldown is measured from the dismissal.
            lastCompleted = System.DateTime.UtcNow;
        }
        //===========================================================================

        /// <summary>
        /// Returns the remaining number of seconds until this notification is ready again.
        /// </summary>
        /// <returns></returns>
        public int GetRemainingSeconds()
        {
            // Negative once the notification is ready.
            if (cooldowns.Count > 0) return (Mathf.FloorToInt((float)(lastCompleted.Add(GetCooldown()) - System.DateTime.UtcNow).TotalSeconds));
            else return 0;
        }

        /// <summary>
        /// Checks if this notification has the daily count ends with a date different than the last completed day then
        /// resets the daily count.
        /// </summary>
        public void CheckForDailyLimitReset()
        {
            // Nothing to reset when the count is already 0 or nothing has ever been completed.
            if (dailyCount == 0) return;
            if (lastCompleted == System.DateTime.MinValue) return;
            System.DateTime now = System.DateTime.UtcNow;
            System.DateTime nowDate = now.Date;
            if (lastCompleted.Date != nowDate)
            {
                // Only an earlier date resets the count. A last completion dated after today, as
                // after turning the clock back, keeps it.
                if(lastCompleted.Date.CompareTo(nowDate) < 0)
                {
                    dailyCount = 0;
                } 
            }
            return;
        }
    }


    /// <summary>
    /// The default user notification states.
    /// </summary>
    public static Dictionary<NotificationName, Notification> defaultNotifications;

    //the actual notifications list
    private Dictionary<NotificationName, Notification> notifications;

    //the notifications that are currently active, 
    //always update when an notification is ready or when a notification is completed
    public List<NotificationName> activeNotifications;

    public static void ScheduleDailyRewardLocalNotification(System.DateTime fireDate)
    {
    }

    public static void CancelAllLocalNotifications()
    {
    }

    public static void ResetAppBadgeIcon()
    {
    }

    /// <summary>
    /// Call this on OnApplicationPause(false)
    /// </summary>
    public static void RegisterForLocalNotification()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public NotificationsManager()
    {
        activeNotifications = new List<NotificationName>();
    }

    //==========================================================================
    //Load Settings
    public void LoadSettings(EconomyVariableSettings settings)
    {
        // With null settings or a null table the previous dictionary stays. Until a successful
        // load, methods that read notifications fail. The entries are the same Notification
        // objects the settings hold, so changes made here show there too.
        if(settings != null && settings.notifications != null)
        {
            notifications = new Dictionary<NotificationName, Notification>();
            foreach(KeyValuePair<NotificationName, Notification> kvp in settings.notifications)
            {
                notifications.Add(kvp.Key, kvp.Value);
            }
        }
    }
    //==========================================================================

    /// <summary>
    /// Checks if any notifications are now ready and adds them to the active notifications.
    /// Returns true if a new notification has been added to the list.
    /// </summary>
    public bool RefreshActiveNotifications()
    {
        bool notificationAdded = false;

        // Snapshot of the previous list, used to tell which entries are new.
        List<NotificationName> oldActiveNotifications = new List<NotificationName>();
        foreach (NotificationName name in activeNotifications)
        {
            oldActiveNotifications.Add(name);
        }
        //The active notifications list will be refreshed with it's own current list of notifications so
        //it's important to clear it first
        activeNotifications.Clear();

        /// For each notification that is ready, add it to the activeNotifications list
        /// (This seems odd but is necessary becasue if we just check only 1 notification randomized location
        /// in the list will have that notification, this way, when the user accesses the notifications the first
        /// time it is always (only then) the same order).
        foreach ( KeyValuePair<NotificationName, Notification> kvp in notifications )
        {
            // Entries already available are listed again without rechecking their cooldown.
            // Available is only cleared by Complete, Dismiss or CheckForCheating.
            if (kvp.Value.available)
            {
                // The daily reward is counted by GetActiveNotificationsCount instead of being
                // listed.
                if (kvp.Key == NotificationName.DailyReward)
                {
                    //the daily reward is not part of the active notifications list
                }
                else if (kvp.Key == NotificationName.RewardedAd)
                {
                    // The rewarded ad is listed only while an ad can be shown for the
                    // Notifications location, but stays available otherwise.
                    if (Economy.isRewardedAdAvailable(AdManager.AdLocationName.Notifications))
                    {
                    activeNotifications.Add(kvp.Key);
                    if(!oldActiveNotifications.Contains(kvp.Key))
                    {
                        notificationAdded = true;
                    }
                    }
                }
                else
                {
                    if (!activeNotifications.Contains(kvp.Key))
                    {
                        activeNotifications.Add(kvp.Key);
                        if (!oldActiveNotifications.Contains(kvp.Key))
                        {
                            notificationAdded = true;
                        }
                    }
                }
            }
            else if (IsReadyAndAvailable(kvp.Key)) 
            {
                //Make available the ready notification
                kvp.Value.available = true;
                // The daily reward becomes available here but, as above, is not listed.
                if (kvp.Key != NotificationName.DailyReward)
                {
                    if (!activeNotifications.Contains(kvp.Key))
                    {
                        activeNotifications.Add(kvp.Key);
                        if (!oldActiveNotifications.Contains(kvp.Key))
                        {
                            notificationAdded = true;
                        }
                    }
                }
                //Analytics
                CustomAnalytics.LogNotificationsEvent("Count", kvp.Key.ToString() + " - Available");
                // "Count" logs every time a notification becomes available; "User Count" logs only
                // the first time for this save.
                if (!kvp.Value.everAvailable)
                {
                    kvp.Value.everAvailable = true;
                    CustomAnalytics.LogNotificationsEvent("User Count", kvp.Key.ToString() + " - Available");
                }
            }
        }
        // A changed length also counts, so removals make this return true too.
        if(oldActiveNotifications.Count != activeNotifications.Count)
        {
            notificationAdded = true;
        }
        return notificationAdded;
    }

    /// <summary>
    /// Returns the number of active user notifications. This includes the DailyReward notification too.
    /// </summary>
    /// <returns></returns>
    public int GetActiveNotificationsCount()
    {
        // Besides counting, this marks the daily reward available and logs its analytics once per
        // transition. Throws if the daily reward entry is missing.
        int result = activeNotifications.Count;
        //Daily reward is alwyas active and it not included in the active notification list
        if (notifications[NotificationName.DailyReward].IsReady())
        {
            result += 1;
            if(notifications[NotificationName.DailyReward].available == false)
            {
                notifications[NotificationName.DailyReward].available = true;
                    //Analytics
                    CustomAnalytics.LogNotificationsEvent("Count", NotificationName.DailyReward.ToString() + " - Available");
                if( !notifications[NotificationName.DailyReward].everAvailable)
                {
                    notifications[NotificationName.DailyReward].everAvailable = true;
                    CustomAnalytics.LogNotificationsEvent("User Count", NotificationName.DailyReward.ToString() + " - Available");
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Checks for cheating and sets cheatedOne to true if cheating has been detected by
    /// checking the last completed to see if it's later than the current time.
    /// </summary>
    /// <returns></returns>
    public bool CheckForCheating()
    {
        bool cheatedAny = false;

        foreach(KeyValuePair<NotificationName, Notification> kvp in notifications)
        {
            // A last completion later than now means the clock was turned back after it. Clamping
            // it to now restarts the current cooldown from the present and withdraws availability.
            if(System.DateTime.UtcNow.CompareTo(kvp.Value.lastCompleted)< 0)
            {
                cheatedAny = true;
                kvp.Value.available = false;
                kvp.Value.lastCompleted = System.DateTime.UtcNow;

                //Analytics
                CustomAnalytics.LogNotificationsEvent("Count", kvp.Key.ToString() + " - Cheat");
                if(!kvp.Value.everCheated)
                {
                    kvp.Value.everCheated = true;
                    CustomAnalytics.LogNotificationsEvent("User Count", kvp.Key.ToString() + " - Cheat");
                }
            }
        }

        return cheatedAny;
    }

    /// <summary>
    /// Checks if any user notifications are ready and available.
    /// Note this doesn't include the  Daily Reward notification since this
    /// is always available.
    /// </summary>
    /// <returns></returns>
    public bool IsReadyAndAvailable(NotificationName notificationName)
    {
        // Facebook and Twitter are never ready here. The rewarded ad also needs a total play time
        // of at least 600 and a loaded ad. Other names fall through to the cooldown and limit
        // check.
        switch (notificationName)
        {
            case NotificationName.Facebook:
                {

                    return false;
                }
            case NotificationName.Twitter:
                {
                    return false;
                }
            case NotificationName.RewardedAd:
                {
                    Debug.Log(notificationName + " is ready : Economy.isRewardedAdAvailable= " + Economy.isRewardedAdAvailable(AdManager.AdLocationName.Notifications).ToString());
                    if (Economy.GetTotalPlayTime() < 600)
                    {
                        return false;
                    }

                    if (!Economy.isRewardedAdAvailable(AdManager.AdLocationName.Notifications))
                    {
                        return false;
                    }
                    break;
                }
        }
        return notifications[notificationName].IsReady();
    }

    //============================================================
    //Time Until Active
    public string TimeUntilActive(NotificationName notificationName)
    {
        // Only the daily reward has countdown text; any other name gets an empty string.
        switch (notificationName)
        {
            case NotificationName.DailyReward:
                {
                    return notifications[notificationName].TimeUntilActive();
                }
        }
        return "";
    }
    //============================================================

    /// <summary>
    /// Completes this notification so that it may be shown again once the cooldown
    /// has elapsed.
    /// </summary>
    /// <param name="notification"></param>
    public void Complete(NotificationName notificationName)
    {
        // Like the other lookups by name, this throws KeyNotFoundException for a name that is not
        // loaded. GetNotification returns null instead.
        notifications[notificationName].Complete();
        activeNotifications.Remove(notificationName);
        //Analytics
        CustomAnalytics.LogNotificationsEvent("Count", notificationName.ToString() + " - Collected");
        if (!notifications[notificationName].everCollected)
        {
            notifications[notificationName].everCollected = true;
            CustomAnalytics.LogNotificationsEvent("User Count", notificationName.ToString() + " - Collected");
        }
    }

    /// <summary>
    /// Dismisses this notification so that it will advance to the second or third
    /// cooldowns until user notifications are returned to it's default cooldown.
    /// </summary>
    /// <param name="notification"></param>
    public void Dismiss(NotificationName notificationName)
    {
        // After Dismiss, currentCooldown is 1 on the first dismissal since the last completion and
        // 2 on the second. A third wraps to 0 and logs nothing, and a one-entry list never logs.
        notifications[notificationName].Dismiss();
        activeNotifications.Remove(notificationName);
        //Analytics
        if(notifications[notificationName].currentCooldown == 1)
        {
            CustomAnalytics.LogNotificationsEvent("Count", notificationName.ToString() + " - Closed Once");
            if (!notifications[notificationName].everClosedOnce)
            {
                notifications[notificationName].everClosedOnce = true;
                CustomAnalytics.LogNotificationsEvent("User Count", notificationName.ToString() + " - Closed once");
            }
        }
        if (notifications[notificationName].currentCooldown == 2)
        {
            CustomAnalytics.LogNotificationsEvent("Count", notificationName.ToString() + " - Closed Twice");
            if (!notifications[notificationName].everClosedTwice)
            {
                notifications[notificationName].everClosedTwice = true;
                CustomAnalytics.LogNotificationsEvent("User Count", notificationName.ToString() + " - Closed Twice");
            }
        }
    }

    /// <summary>
    /// Returns the notification if it is in the notifications list,
    /// otherwise this will return null.
    /// </summary>
    /// <param name="notificationName"></param>
    /// <returns></returns>
    public Notification GetNotification(NotificationName notificationName)
    {
        if (notifications.ContainsKey(notificationName)) return notifications[notificationName];
        else 
        {
            Debug.Log("WTF : " + notificationName + " not found for NotificationsManager->GetNotification");
            return null;
        }
    }


    /// <summary>
    /// Returns the remaining seconds until the notification is ready.
    /// </summary>
    /// <param name="notificationName"></param>
    /// <returns></returns>
    public int GetRemainingSeconds(NotificationName notificationName)
    {
        return notifications[notificationName].GetRemainingSeconds();
    }


    /// <summary>
    /// Returns the reward that the user collects when the notification has been completed.
    /// </summary>
    /// <param name="notificationName"></param>
    /// <returns></returns>
    public int GetReward(NotificationName notificationName)
    {
        return notifications[notificationName].reward;
    }


    static NotificationsManager()
    {
        // Defaults. Daily reward: 1 day, reward 25, no limit. Facebook and Twitter: 2, 3, then 7
        // days, reward 10. Rewarded ad: 10 minutes, 30 minutes, then 2 days, reward 10, at most 10
        // completions per UTC day.
        Dictionary<NotificationName, Notification> defaults = new Dictionary<NotificationName, Notification>
        {
            { NotificationName.DailyReward,
                new Notification(NotificationName.DailyReward,
                new List<System.TimeSpan>
                {
                    (new System.TimeSpan(1, 0, 0, 0))
                }, dailyLimit_: -1, reward_: 25) },
            { NotificationName.Facebook,
                new Notification(NotificationName.Facebook,
                new List<System.TimeSpan>
                {
                    (new System.TimeSpan(2, 0, 0, 0)),
                    (new System.TimeSpan(3, 0, 0, 0)),
                    (new System.TimeSpan(7, 0, 0, 0))
                }, dailyLimit_: -1, reward_: 10) },
            { NotificationName.Twitter,
                new Notification(NotificationName.Twitter,
                new List<System.TimeSpan>
                {
                    (new System.TimeSpan(2, 0, 0, 0)),
                    (new System.TimeSpan(3, 0, 0, 0)),
                    (new System.TimeSpan(7, 0, 0, 0))
                }, dailyLimit_: -1, reward_: 10) },

            { NotificationName.RewardedAd,
                new Notification(NotificationName.RewardedAd,
                new List<System.TimeSpan>
                {
                    (new System.TimeSpan(0, 0, 10, 0)),
                    (new System.TimeSpan(0, 0, 30, 0)),
                    (new System.TimeSpan(2, 0, 0, 0))
                }, dailyLimit_: 10, reward_: 10) }
        };

        defaultNotifications = defaults;
    }
}
