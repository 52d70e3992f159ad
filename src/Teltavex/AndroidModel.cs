using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine.EventSystems;
using System.Text;

public enum ABTestSegments
{
    v1_5_9_NotSegmented,
    v1_5_9_OldUsers,
    v1_5_9_NewUsers
}

/// <summary>
/// Several names (none, startup, boot, indexTest) share init's value 0, so turning 0 back into a
/// name may give any of them. unknown is -1, and the later states step by ten.
/// </summary>
public enum AppState
{
    unknown = -1,
    init = 0,
    none = init,
    startup = init,
    boot = init,
    indexTest = init,
    loading = 1,
    menu = 11,
    game = 21
}

/// <summary>
/// Values fall into bands: 1–2 for spawn decisions, 11–12 for level loading and 21–28 for play and
/// respawn. NoGame sits at -1, outside every band.
/// </summary>
public  enum GameState 
{
    NoGame = -1,
    
    CanceledSpawn = 1,
    WillSpawn = 2,
    
    LevelLoading = 11,
    LevelReady = 12,
    
    Playing = 21,
    ReadyToStart = 22,
    ReadyToContinue = 23,
    Paused = 24,
    Finished = 25,
    
    SpawningForStart = 26,
    SpawningForRestart = 27,
    SpawningForReset = 28
}

public enum GameMode
{
    Unknown = -1,
    Normal = 1,
    NormalWildcard = 2
}

public enum LevelType
{
    scene = 1,
    prefab = 2
}

public enum LevelLoadStates
{
    undefined = 0
  

}

/// <summary>
/// NONE shares value 0 with Unknown. Other is pinned to 7 rather than following SocialOther, so the
/// numeric values are not in declaration order.
/// </summary>
public enum AppBackgroundReason 
{
    Unknown = 0,
    NONE = Unknown,
    Other = 7,
    Ad = 1,
    RewardedAd = 2,
    Twitter = 3,
    Facebook = 4,
    SocialOther = 5
}

public enum MusicModeOld
{
    dontchange = 0,
    menu = 1,
    game = 2,
}

public enum MusicMode
{
    unknown = 0,
    menu = 1,
    game = 2,
}

public enum OffsetUnits
{
    ScreenUnits,
    SpriteUnits,
    ScreenSize
}

/// <summary>
/// floor and pipe take the implicit values 1 and 2 after previousMode.
/// </summary>
public enum RollingMode
{
    previousMode = 0,
    floor,
    pipe
}



public enum CameraHorizontalFollowMode
{
    normal = 0,
    fix,
    slow,
}

public enum ProgressionStatus
{
    Start,
    Finish,
    Quit
}

[ExecuteInEditMode]
public enum PushObjectType
{
    box = 1,
    ball = 2
}

public enum BoxAlignment
{
    None,
    LeftOut,
    LeftIn,
    Center,
    RightIn,
    RightOut
}

namespace Teltavex
{
public enum TrackingNetwork
{
    Kochava = 0,
    AppsFlyer = 1,
    /// <summary>
    /// Undefined takes the next implicit value, 2.
    /// </summary>
    Undefined
}

    public enum AdType
    {
        Unknown = 0,
        Static = 1,
        Video = 2,
        Rewarded = 3,
        Interstitial = 4
    }

    public enum HAlign
    {
        left,
        center,
        right
    }

    public enum VAlign
    {
        bottom,
        center,
        top
    }

    public interface IStorable
    {
        void Save();
        void Load();
    }
}


namespace GameAnalyticsSDK
{
    /// <summary>
    /// GameAnalytics SDK Enums
    /// </summary>
    
    public enum GAProgressionStatus
    {
        /// <summary>
        /// Undefined is declared first in each of these enums, so it is the value an unset field of
        /// that type holds.
        /// </summary>
        Undefined,
        Start,
        Complete,
        Fail
    }
    
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
    
    public enum GAAdType
    {
        Undefined,
        Video,
        RewardedVideo,
        Playable,
        Interstitial,
        OfferWall,
        Banner
    }
    
    public enum GAAdAction
    {
        Undefined,
        Clicked,
        Show,
        FailedShow,
        RewardReceived,
        Request,
        Loaded
    }
    
    public enum GAAdError
    {
        Undefined,
        Unknown,
        Offline,
        NoFill,
        InternalError,
        InvalidRequest,
        UnableToPrecache
    }
    
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}

namespace GDPR
{
    public enum IdType
    {
        Undefined,
        PlatformPlayerId,
        UserGuid,
        InstallId
    }

    public enum AdvertisingIdTracking
    {
        Undefined,
        Enabled,
        Disabled
    }

    public enum Platform
    {
        iOS = 1,
        Android = 2
    }

    public enum Action
    {
        InitialConsent = 1, 
        UpdateConsent = 2, 
    }

    public enum ConsentStatus
    {
        success,
        fail,
        Accepted
    }

    public enum App
    {
        GyrosphereTrials = 1,
        GyrosphereEvolution = 2
    }
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}

[ExecuteInEditMode]
public enum JumpRampType
{
    Flat=1,
    Curved=2,
    Circular=3
}

/// <summary>
/// Every member is static, and most calls build Java objects through the Android JNI bridge on each
/// call. Only isRewardLoaded checks the platform before using JNI.
/// </summary>
public class AndroidModel  {
	public static bool isInit = false;        
	/// <summary>
	/// Holds the decoded text of the button config, filled on the first AdInjectInsertAds call.
	/// </summary>
	public static string encodeStr;
	/// <summary>
	/// Guards the one-time config load; mBtns then holds that text split into lines.
	/// </summary>
	private static bool isBtnInit = false;
	private static string[] mBtns;
	/// <summary>
	/// Measured in Time.time seconds; it starts at 0, so the cooldown counts from app start.
	/// </summary>
	public static float lastShowAdsTime;
	public static Language [] Languages;
	public static Dictionary<string,string> LanguageDic;
	public static void AdShowBanner (string type)
	{
		AndroidJavaObject jc = new AndroidJavaObject("com.mobbanana.asdk.admod.controller.AdsManager");
		jc.CallStatic ("show",type);
	}
	public  static void AdShowToast(string msg)
	{
		// A Toast needs an Android Context, so the current Unity activity is fetched and its
		// application context is used.
		AndroidJavaObject jo  = new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject applicationContext = jo.Call<AndroidJavaObject>("getApplicationContext");
		AndroidJavaClass toast = new AndroidJavaClass ("android.widget.Toast");
		// A duration of 0 is Toast.LENGTH_SHORT.
		toast.CallStatic<AndroidJavaObject>("makeText",applicationContext,msg,0).Call("show");
        Debug.Log("xxz "+msg);
	}

	public static void AdShowFailed() 
	{
		AndroidJavaObject jc = new AndroidJavaObject("com.mobbanana.host.MobCompat");
		jc.CallStatic ("showLog");
    }
    /// <summary>
    /// 显示QY插屏广告
    /// </summary>
    public static void AdShowVideoAd()
    {
        AndroidJavaObject jc = new AndroidJavaObject("com.kuaiyouxi.gamepad.sdk.shell.assist.SDKAssist");
        jc.CallStatic("showVideoAd");
    }
    /// <summary>
    /// 显示插屏激励视频
    /// </summary>
    public static void AdShowReward(string adtype)
	{
		AndroidJavaObject jc = new AndroidJavaObject("com.mobbanana.host.MobCompat");
		jc.CallStatic ("showVideoAd", adtype);
	}
    /// <summary>
    /// 打log
    /// </summary>
    public static void AdShowLog(string type)
    {
        AndroidJavaClass jc = new AndroidJavaClass("android.util.Log");
        // Writes at error level under a fixed tag, with the argument as the message.
        jc.CallStatic<int>("e", "xxz", type);
	}
	public static void  InitAndroidCustomAPI()
	{
		var jo = new GameObject ("AndroidCustomAPI");
		jo.AddComponent <AndroidCustomAPI>(); 
		GameObject.DontDestroyOnLoad (jo);
	}

	public static bool isRewardLoaded(string tag)
	{
		// Off Android it returns false without touching JNI.
		if(Application.platform != RuntimePlatform.Android) 
			return false;

		AndroidJNIHelper.debug = false;
		// The using block releases the Java class reference once the query returns.
		using(AndroidJavaClass adAssistClass = new AndroidJavaClass("com.fwunfe.zxky.business.AdBusiness")){
			return adAssistClass.CallStatic<bool>("isVideoReady", tag);
        }
	}
    /// <summary>
    /// 与后台SDK关系不大，只是用于Log信息，sdk不用关注此函数
    /// </summary>
    public static void AdInjectLog(string tag)
    {
        // GetInt returns 0 for a missing key, so each tag is logged once and then marked with 1 in
        // PlayerPrefs, which persists across runs.
        if (PlayerPrefs.GetInt(tag) <= 0)
        {
            Debug.Log(tag);
            PlayerPrefs.SetInt(tag, 1);
        }
    }
	public static void AdHideBanner(string type)
	{
		AndroidJavaObject jc = new AndroidJavaObject("com.mobbanana.asdk.admod.controller.AdsManager");
		jc.CallStatic("destroy", type);
	}

    public static void AdNopLinker(string type)
    {

    }
    /// <summary>
    /// 调用该函数的地方插入插屏广告
    /// </summary>
    public static void AdInjectInsertAds(BaseEventData baseEvent)
	{
        // Returning early here means btnName below is never null.
        if (baseEvent==null ||baseEvent.selectedObject==null ||baseEvent.selectedObject.name==null)
        {
            return;
        }
        var btnName = baseEvent.selectedObject.name;
        // The config is read only on the first call; later calls reuse encodeStr and mBtns.
        if (!isBtnInit)
        {
            WWW strmReader = new WWW(Application.streamingAssetsPath + "/mobbanana/btnConfig");
            // Spins until the request completes, so the first call blocks until the text can be
            // parsed.
            while (!strmReader.isDone) { }
            // Each character becomes one byte, is XORed by decrypt, then is turned back into text.
            byte[] bytes = Encoding.ASCII.GetBytes(strmReader.text);
            encodeStr = Encoding.Default.GetString(decrypt(bytes));
            // Splitting on both CR and LF leaves empty entries between names when the file uses
            // CRLF line endings.
            mBtns = encodeStr.Split(new char[] { '\r', '\n' });
            isBtnInit = true;
        }
		// When the decoded text is exactly this value, the clicked object's name is shown as a
		// toast.
		if (encodeStr!=null && !encodeStr.Equals(string.Empty) &&encodeStr.Equals("HelloWord"))
		{
             AdShowToast(btnName);
        }

        if (mBtns !=null && mBtns.Length > 0)
        {
			// Every matching entry triggers an ad, so a name listed twice shows the video ad twice
			// for one click.
			for (int i = 0 ;i < mBtns.Length;i++){
                if(string.Equals(btnName,mBtns[i])){
					AdShowVideoAd();
                }
            }
        }
    }
    /// <summary>
    /// 解密
    /// </summary>
   public static byte[] decrypt(byte[] cSrc)
    {
        // XOR is its own inverse, so running decrypt twice restores the input. The array is
        // changed in place and the same array is returned.
        for (int i = 0; i < cSrc.Length; i++)
        {
            // The cast keeps only the low eight bits, so only the constant's low byte affects the
            // output.
            cSrc[i] = (byte)(cSrc[i] ^ (359)); 
        }
        return cSrc;
    }
	/// <summary>
	/// 限制广告20秒显示一次
	/// </summary>
	public static void AdShowCoolAds()
	{
        // Example: with lastShowAdsTime at 0, the first ad can appear at 20 s. If it shows at 25
        // s, the next can appear at 45 s, and calls in between do nothing.
        if (Time.time >= lastShowAdsTime + 20)
        {
            AdShowVideoAd();
			lastShowAdsTime = Time.time;
        }
    }

    public static void ReadLanguage()
    {
        Dictionary<string, object> obj = MiniJSON.Json.Deserialize("ddd") as Dictionary<string, object>;
    }

	public static string ReadAssetFile(string path)
	{
		WWW strmReader = new WWW(Application.streamingAssetsPath + "/"+path);  
		byte[] bytes = Encoding.ASCII.GetBytes(strmReader.text);
        // Decodes the file the same way the button config is decoded, through decrypt.
        string decodeStr = Encoding.Default.GetString(decrypt(bytes));
		Debug.Log("decodeStr "+ decodeStr);
		return decodeStr;
	}
	public static void  InitTranslate()
	{
		// Each call builds a fresh dictionary, so calling again does not hit Add's duplicate-key
		// exception.
		LanguageDic = new Dictionary<string,string>();
		LanguageDic.Add ("hello","nihao");
	    LanguageDic.Add("SHOP", "商店");
	}
	/// <summary>
	/// Alternating flag for AdShowFailedDead: the first call only sets it and returns, and the
	/// second calls AdShowFailed and clears it. Calls 2, 4, 6 and so on reach AdShowFailed.
	/// </summary>
	public static bool isShown= false;
	public static void AdShowFailedDead(){
		if(!isShown){
			isShown = true;
			return;
		}
		AdShowFailed ();
		isShown = false;
	}
}

public class Language
{
    public string zh;
    public string en;
}
