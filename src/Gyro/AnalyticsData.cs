/*
 * Holds analytics state that survives restarts as JSON under one UserPrefs key. Callers mark it
 * dirty with markForSaving, and Save writes only when it is dirty. Load overwrites this object
 * from the stored JSON.
 */
using System;
using Gyro;

using UnityEngine;
using Teltavex;

namespace Gyro
{     
    [System.Serializable]
    public class AnalyticsData : IStorable, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Dirty flag; it is private and not serialised, so it never ends up in the saved JSON.
        /// </summary>
        private bool someValueChanged = false;
        
        String ppKey = "ANALYTICS_DATA";
        

        private void logDebugMessage(string messageString)
        {
        }

        public void markForSaving()
        {
            someValueChanged = true;
        }

        public void Save() 
        {
            if (!someValueChanged)
            {
                return;
            }
            // Cleared before writing, so a second Save without changes does nothing.
            someValueChanged = false;
            
            String json = JsonUtility.ToJson(this, true);
            logDebugMessage("Saving Analytics Data to PlayerPrefs\n" + json);
            
            UserPrefs.SetString(ppKey, json);
        }
        public void Load()
        {
            if (UserPrefs.HasKey(ppKey) == true) {
                String json = UserPrefs.GetString(ppKey, "");
                logDebugMessage("Loading Analytics Data from PlayerPrefs\n" + json);

                JsonUtility.FromJsonOverwrite(json, this);
                
                // The just-loaded state matches storage, so it is not treated as unsaved.
                someValueChanged = false;
            }
        }
        
        public void OnBeforeSerialize()
        {

        }

        public void OnAfterDeserialize()
        {
        }
        
    }
}
