/*
 * Persists attribution state and forwards gameplay, purchase and ad events to the AppsFlyer SDK as
 * rich events. AppsFlyer's conversion callback enters onConversionHandlerAppsFlyer. That method
 * either logs an error event through CustomAnalytics, or parses the JSON and copies a fixed set of
 * keys into sendAttributionEventIfValuesChanged. That method compares them with TrackingData
 * loaded from UserPrefs and logs an attribution event only when a value differs. initTracking must
 * run before conversion data arrives, because the comparison reads the shared persistentData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Teltavex;
using MiniJSON;
public class TrackingManager : MonoBehaviour
{
    /// <summary>
    /// UserPrefs key holding TrackingData's JSON; Save writes it and Load reads it.
    /// </summary>
    public static string STORED_TRACKING_DATA = "STORED_TRACKING_DATA";
    /// <summary>
    /// Stored attribution state. JsonUtility cannot serialize a Dictionary, so the dictionary is
    /// mirrored into two parallel lists before serialization and rebuilt from them afterwards.
    /// </summary>
    [Serializable]
    public class TrackingData : IStorable, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Counts every call of sendAttributionEventIfValuesChanged, whether or not values changed;
        /// it is sent as attribution_number when an event goes out.
        /// </summary>
        public int launch_no;
        public Dictionary<string, string> attributionValuesDictionary;
        /// <summary>
        /// The key and value at the same index form one pair.
        /// </summary>
        [SerializeField]
        private List<string> attributionDictionaryKeys;
        [SerializeField]
        private List<string> attributionDictionaryValues;

        private void logDebugMessage(String messageString)
        {
        }

        public void Save()
        {
            // ToJson triggers OnBeforeSerialize first, so the lists reflect the dictionary's
            // current content.
            string serializedData = JsonUtility.ToJson(this, true);
            logDebugMessage("Saving Data \n" + serializedData);
            UserPrefs.setString(STORED_TRACKING_DATA, serializedData);
        }

        public void Load()
        {
            // The dictionary is created before FromJsonOverwrite because OnAfterDeserialize writes
            // into it rather than allocating it. With no stored key it stays empty and launch_no
            // stays 0.
            attributionValuesDictionary = new Dictionary<string, string>();
            if (UserPrefs.HasKey(STORED_TRACKING_DATA))
            {
                String serializedData = UserPrefs.getString(STORED_TRACKING_DATA);
                logDebugMessage("Loading Data \n" + serializedData);
                JsonUtility.FromJsonOverwrite(serializedData, this);
            }
        }

        /// <summary>
        /// Both lists are rebuilt from scratch on each call; when the dictionary is null the lists
        /// keep whatever they held.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (attributionValuesDictionary != null)
            {
                attributionDictionaryKeys = new List<string>();
                attributionDictionaryValues = new List<string>();

                foreach (var kvp in attributionValuesDictionary)
                {
                    attributionDictionaryKeys.Add(kvp.Key);
                    attributionDictionaryValues.Add(kvp.Value);
                }
            }
        }

        /// <summary>
        /// Pairs are copied back by index through the indexer, so a repeated key keeps its later
        /// value. This relies on the dictionary already existing, which Load ensures.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (attributionDictionaryKeys != null && attributionDictionaryValues != null)
            {
                for (int i = 0; i < attributionDictionaryKeys.Count; ++i)
                {
                    attributionValuesDictionary[attributionDictionaryKeys[i]] = attributionDictionaryValues[i];
                }
            }
        }
    }

    /// <summary>
    /// Shared by all static members; it is null until initTracking runs.
    /// </summary>
    private static TrackingData persistentData;

    private static bool trackingInitiated = false;

    private const string AttributionEventNameKochava = "Attribution";
    private const string AttributionEventNameAppsFlyer = "AttributionAppsFlyer";

    private const int ErrorMessageCharacterCutoff = 250;

    public static bool enableLogging = false;

    /// <summary>
    /// Idempotent: later calls return at once, so stored data is loaded only once per run.
    /// </summary>
    public static void initTracking()
    {
        if (trackingInitiated)
        {
            return;
        }
        trackingInitiated = true;
        persistentData = new TrackingData();
        persistentData.Load();
    }

    /// <summary>
    /// Any network other than the two listed yields the empty string as event name.
    /// </summary>
    private static string networkToEventName(Teltavex.TrackingNetwork network)
    {
        string eventName = "";
        switch (network)
        {
            case TrackingNetwork.Kochava:
                eventName = AttributionEventNameKochava;
                break;
            case TrackingNetwork.AppsFlyer:
                eventName = AttributionEventNameAppsFlyer;
                break;
        }
        return eventName;
    }

    /// <summary>
    /// Error is always sent and ErrorMessage only when message is non-null. For example,
    /// ("ConversionError", "timeout") logs {Error: ConversionError, ErrorMessage: timeout}.
    /// </summary>
    private static void sendAttributionErrorEvent(TrackingNetwork network, string error, string message = null)
    {
        Dictionary<string, object> eventObject = new Dictionary<string, object>();
        eventObject.Add("Error", error);
        if (message != null)
        {
            eventObject.Add("ErrorMessage", message);
        }
        Log("Attribution error: " + error + " " + message);
        CustomAnalytics.LogEventWithNameAndDictionary(networkToEventName(network), eventObject);
    }

    /// <summary>
    /// Sends IsOrganic as the string "true" plus Error "None", under the same network event name
    /// that errors and successes use.
    /// </summary>
    private static void sendAttributionOrganicEvent(TrackingNetwork network)
    {
        Dictionary<string, object> eventObject = new Dictionary<string, object>();

        eventObject.Add("IsOrganic", "true");
        eventObject.Add("Error", "None");

        Log("Attribution organic");
        CustomAnalytics.LogEventWithNameAndDictionary(networkToEventName(network), eventObject);
    }

    /// <summary>
    /// The payload goes to CustomAnalytics unchanged; it is serialized to JSON only for the log
    /// line.
    /// </summary>
    private static void sendAttributionSuccessfullEvent(TrackingNetwork network, Dictionary<string, object> eventDictionary)
    {
        Log("Attribution sent from network: " + network + " " + Json.Serialize(eventDictionary));
        CustomAnalytics.LogEventWithNameAndDictionary(networkToEventName(network), eventDictionary);
    }


    /// <summary>
    /// Each public send method below delegates to exactly one AppsFlyer-specific method.
    /// </summary>
    public static void SendPurchaseStarted(string name, string contentId, decimal price, string currency)
    {
        SendPurchaseStartedAppsFlyer(name, contentId, price, currency);
    }

    public static void SendPurchaseCompleted(string name, string contentId, decimal price, string currency)
    {
        SendPurchaseCompleteAppsFlyer(name, contentId, price, currency);
    }

    public static void sendAdView(AdViewInfo adViewInfo)
    {
        sendAdViewAppsFlyer(adViewInfo);
    }

    public static void sendAdClick(AdViewInfo adViewInfo)
    {
        sendAdClickAppsFlyer(adViewInfo);
    }


    public static void sendLevelComplete(string name, int duration)
    {
        sendLevelCompleteAppsFlyer(name, duration);
    }

    public static void sendTutorialComplete()
    {
        sendTutorialCompleteAppsFlyer();
    }

    public static void sendRating()
    {
        sendRatingAppsFlyer();
    }

    static TrackingManager(){
    }

    private static void initAppsFlyer()
    {
    }

    /// <summary>
    /// Price and currency are added only together, when price is positive and currency non-empty. A
    /// free purchase still sends quantity and content id. Invariant culture keeps a dot separator,
    /// e.g. 4.99m becomes "4.99" on any device locale.
    /// </summary>
    public static void SendPurchaseStartedAppsFlyer(string name, string contentId, decimal price, string currency)
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        
        if (price > decimal.Zero && !string.IsNullOrEmpty(currency))
        {
            eventData.Add("af_price", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            eventData.Add("af_currency", currency); // Revenue and Currency must BOTH be sent together in the data, AND must be sent as strings
        }
        eventData.Add("af_quantity", "1");
        eventData.Add("af_content_id", contentId);
        
        AppsFlyer.trackRichEvent("af_initiated_checkout", eventData);
    }

    /// <summary>
    /// Same rules as the checkout event, but the price is sent twice, as af_price and af_revenue.
    /// </summary>
    public static void SendPurchaseCompleteAppsFlyer(string name, string contentId, decimal price, string currency)
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        
        if (price > decimal.Zero && !string.IsNullOrEmpty(currency))
        {
            eventData.Add("af_price", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            eventData.Add("af_revenue", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            eventData.Add("af_currency", currency); // Revenue and Currency must BOTH be sent together in the data, AND must be sent as strings
        }
        eventData.Add("af_quantity", "1");
        eventData.Add("af_content_id", contentId);
        
        AppsFlyer.trackRichEvent("af_purchase", eventData);
    }


    private static void sendAdViewAppsFlyer(AdViewInfo adViewInfo)
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();

        // The ad type's enum name is sent under both af_adrev_ad_type and ad_type.
        var eventName = adViewInfo.adType.ToString();

        eventData.Add("af_adrev_ad_type", eventName);
        eventData.Add("ad_type", eventName);

        
        AppsFlyer.trackRichEvent("af_ad_view", eventData);
    }

    private static void sendAdClickAppsFlyer(Teltavex.AdViewInfo adViewInfo)
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        
        var eventName = adViewInfo.adType.ToString();

        eventData.Add("af_adrev_ad_type", eventName);
        eventData.Add("ad_type", eventName);


        AppsFlyer.trackRichEvent("af_ad_click", eventData);

    }

    /// <summary>
    /// Only name reaches the payload, as af_level.
    /// </summary>
    private static void sendLevelCompleteAppsFlyer(string name, int duration)
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();

        eventData.Add("af_level", name);

        AppsFlyer.trackRichEvent("af_level_achieved", eventData);

    }


    private static void sendTutorialCompleteAppsFlyer()
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent("af_tutorial_completion", eventData);
    }

    private static void sendRatingAppsFlyer()
    {
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent("af_rate", eventData);
    }


    /// <summary>
    /// On success, non-empty data that is not the literal "nil" is parsed; null, empty or "nil"
    /// logs a NullData error. On failure, a ConversionError is logged, carrying the data as message
    /// when present.
    /// </summary>
    public static void onConversionHandlerAppsFlyer(bool success, string attributionData)
    {

        Log("Attribution Handler Fired by AppsFlyer with data: " + attributionData);
        if (success)
        {
            if (attributionData != null && attributionData.Length > 0 && attributionData != "nil")
            {
                parseAndHandleAttributionDataAppsFlyer(attributionData);
            }
            else
            {
                sendAttributionErrorEvent(TrackingNetwork.AppsFlyer, "NullData");
            }
        }
        else
        {

            if (attributionData != null && attributionData.Length > 0 && attributionData != "nil")
            {
                string message = attributionData;
                // Remove keeps only the leading characters, e.g. a 300-character error text is cut
                // to its first 250.
                if (message.Length > ErrorMessageCharacterCutoff)
                {
                    message = attributionData.Remove(ErrorMessageCharacterCutoff);
                }

                sendAttributionErrorEvent(TrackingNetwork.AppsFlyer, "ConversionError", message);

            }
            else
            {
                sendAttributionErrorEvent(TrackingNetwork.AppsFlyer, "ConversionError");

            }
        }
    }

    private static void parseAndHandleAttributionDataAppsFlyer(string attributionData)
    {
        Log ("attributionData: " + attributionData);

        // Malformed JSON, or JSON whose top level is not an object, leaves the cast result null
        // and logs ParseError.
        var attributionDictionary = Json.Deserialize (attributionData) as Dictionary<string, object>;
        if (attributionDictionary == null)
        {
            sendAttributionErrorEvent(TrackingNetwork.AppsFlyer, "ParseError");
        }
        else
        {
            // Only the keys looked up below are copied, each converted with ToString. Keys absent
            // or null in the JSON are skipped, so this dictionary may end up empty.
            Dictionary<string, object> attributionValuesDictionary = new Dictionary<string, object>();

            object obj = null;

            if (attributionDictionary.TryGetValue("is_first_launch", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("is_first_launch", obj.ToString());
                }
            }

            if (attributionDictionary.TryGetValue("af_status", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_status", obj.ToString());
                }
            }

            // obj is reset before each lookup, so a failed lookup leaves it null.
            obj = null;
            if (attributionDictionary.TryGetValue("af_message", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_message", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("media_source", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("media_source", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("campaign", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("campaign", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("campaign_id", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("campaign_id", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("adset", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("adset", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("adset_id", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("adset_id", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("agency", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("agency", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("af_cost_currency", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_cost_currency", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("af_cost_model", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_cost_model", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("af_cpi", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_cpi", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("af_cost_value", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("af_cost_value", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("cost_cents_USD", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("cost_cents_USD", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("adgroup_id", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("adgroup_id", obj.ToString());
                }
            }

            obj = null;
            if (attributionDictionary.TryGetValue("orig_cost", out obj))
            {
                if (obj != null)
                {
                    attributionValuesDictionary.Add("orig_cost", obj.ToString());
                }
            }

            // Called even with an empty dictionary; in that case only launch_no changes and no
            // event is sent.
            sendAttributionEventIfValuesChanged(attributionValuesDictionary);

        }
    }

    /// <summary>
    /// Precondition: initTracking has run, so persistentData and its dictionary exist.
    /// </summary>
    private static void sendAttributionEventIfValuesChanged(Dictionary<string, object> attributionValuesDictionary)
    {

        // Incremented and saved on every call, including calls that change nothing.
        persistentData.launch_no++;

        bool valuesChanged = false;

        foreach (KeyValuePair<string, object> attrValue in attributionValuesDictionary)
        {
            // A key is stored when it is absent or its stored string differs. Stored keys missing
            // from the new data are kept, never removed. For example, stored campaign "A" with
            // incoming "A" changes nothing; incoming "B" overwrites it and marks a change.
            if (!persistentData.attributionValuesDictionary.ContainsKey(attrValue.Key) || persistentData.attributionValuesDictionary[attrValue.Key] != attrValue.Value.ToString())
            {
                persistentData.attributionValuesDictionary[attrValue.Key] = attrValue.Value.ToString();
                valuesChanged = true;
            }
        }
        // Saving happens before the event is sent and regardless of whether anything changed.
        persistentData.Save();

        if (valuesChanged)
        {
            // The counter is added only to the outgoing payload, after the comparison loop, so it
            // is never stored among attribution values. For example, the third call that changes a
            // value sends attribution_number "3".
            attributionValuesDictionary.Add("attribution_number", persistentData.launch_no.ToString());
            sendAttributionSuccessfullEvent(TrackingNetwork.AppsFlyer, attributionValuesDictionary);
        }

    }


    public static void Log(string message)
    {
        // Messages print only in debug builds with enableLogging set.
        if (Debug.isDebugBuild && enableLogging)
        {
            Debug.Log("Tracking Manager >> " + message);
        }
    }

}
