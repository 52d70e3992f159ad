/*
 * Wraps the GDPR library's DataProtection for this app: Init registers it with no ID types,
 * haveConsent forwards the library's flag, and GetConsent passes an empty user-data dictionary
 * with the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using GDPR;

public static class GyroGDPR
{
    public static void Init()
    {

        DataProtection.Init(
            App.GyrosphereTrials,
            new IdType[0]
            );

    }
    public static bool haveConsent
    {
        get { return DataProtection.haveConsent; }
    }

    public static void GetConsent(DataProtection.ConsentResponse consentCallback)
    {
        DataProtection.GetConsent(GetConsentUserData(), consentCallback);
    }

    public static void UpdateConsent(DataProtection.ConsentResponse consentCallback = null)
    {
    }

    static Dictionary<IdType, string> GetConsentUserData()
    {
        return new Dictionary<IdType, string>();
    }

}
