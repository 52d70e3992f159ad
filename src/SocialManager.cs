/*
 * Holds the share messages, link and image name, dispatches a share request to a per-platform
 * method chosen by SharePlatform, and reports outcomes to subscribers through ShareResultEvent.
 * The composer and share-dialog callbacks reset Globals.appBackgroundReason to Unknown before
 * raising the event with the platform and a success flag. canUseFB and canUseTwitter both return
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialManager 
{

    public enum SharePlatform {
        Facebook,
        Twitter,
        Other,
    }

    public delegate void ShareResultEventhandler(SharePlatform platform, bool success);
    /// <summary>
    /// Raised by the result callbacks with the platform and whether sharing succeeded.
    /// </summary>
    public event ShareResultEventhandler ShareResultEvent;

    //Strings used when posting/tweeting
    const string fbPostMesageRewarded = "Hey, check out this game, GyroSphere Trials!";
    const string twitterPostMessageRewarded = "Hey, check out this game, GyroSphere Trials!";
    const string otherPostMessageRewarded = "Hey, check out this game, GyroSphere Trials!";
    const string fullLink = "https://play.google.com/store/apps/details?id=com.example.gyrospheretrials";
    const string fullLinkRewarded = "https://play.google.com/store/apps/details?id=com.example.gyrospheretrials";
    const string defaultShareImagePath = "share.png";


    //The level time formatted for posting/tweeting
    private string GetTimeFormatted()
    {
        int min, sec, mil;
        Teltavex.Utils.GetSplitedTime(Game.levelTime, out min, out sec, out mil);
        // D2 pads each part to at least two digits, so 1, 5 and 7 give 01:05.07.
        return (min.ToString("D2") + ":" + sec.ToString("D2") + "." + mil.ToString("D2"));
    }
    /// <summary>
    /// Each platform's message getter returns the same fixed text.
    /// </summary>
    string fbPostMesage {
        get { return "Check out my score on GyroSphere Trials!"; }
    }
    string twitterPostMessage {
        get { return "Check out my score on GyroSphere Trials!";}
    }
    string otherPostMessage {
        get { return "Check out my score on GyroSphere Trials!"; }
    }

    //==============================================================================
    //Constructor
    public SocialManager()
    {
    }
    //==============================================================================

	//==============================================================================
	//Can use FB
	public bool canUseFB
	{
		get
		{
			// Fixed at false, so callers checking this never see Facebook as usable.
			return false;
		}
	}
	//==============================================================================
	
	//==============================================================================
	//Can use Twitter
	public bool canUseTwitter
	{
		get
		{
			// Fixed at false, as for Facebook.
			return false;
		}
	}
	//==============================================================================

	//==============================================================================
	//Share
	public void Share(SharePlatform platform, bool rewarded, string imagePath = "")
	{
		// Only the three SharePlatform values are handled; Share itself raises no event.
		switch(platform)
		{
			case SharePlatform.Facebook:
				{
                    ShareToFB(rewarded, imagePath);
					break;
				}
			case SharePlatform.Twitter:
				{
					ShareToTwitter(rewarded, imagePath);
					break;
				}
			case SharePlatform.Other:
				{
					ShareToOther(rewarded, imagePath);
					break;
				}
		}
	}
	//==============================================================================
	
	//==============================================================================
	//Share to FB
	public void ShareToFB(bool rewarded , string imagePath = "")
	{
	}

    private void FBComposerResult(bool success)
    {
        Debug.Log("FB Composer success : " + success);
        // Reset before the event is raised, so handlers already see the reason as Unknown.
        Globals.appBackgroundReason = AppBackgroundReason.Unknown;
        // Invoking an event with no subscribers would throw, hence the null check.
        if(ShareResultEvent != null)
        {
            ShareResultEvent(SharePlatform.Facebook, success);
        }
    }
	//==============================================================================
	
	//==============================================================================
	//Share to Twitter
	public void ShareToTwitter(bool rewarded, string imagePath = "")
	{
	}

    /// <summary>
    /// Mirrors FBComposerResult but reports the Twitter platform.
    /// </summary>
    private void TwiterComposerResult(bool success)
    {
        Debug.Log("Twitter Composer success : " + success);
        Globals.appBackgroundReason = AppBackgroundReason.Unknown;
        if(ShareResultEvent != null)
        {
            ShareResultEvent(SharePlatform.Twitter, success);
        }
    }
	//==============================================================================
	
	//==============================================================================
	//Share to other
	private void ShareToOther(bool rewarded, string imagePath = "")
	{
	}
	//==============================================================================
	
	//==============================================================================
	//Facebook post Callback
	private void FacebookShareDialogSuccess(Dictionary<string,object> dict)
	{
        Globals.appBackgroundReason = AppBackgroundReason.Unknown;
        Debug.Log("FacebookShareDialogSuccess");
        // The dialog's result dictionary is not read; success is always reported as true.
        if (ShareResultEvent != null)
            ShareResultEvent(SharePlatform.Facebook, true);
	}
    private void FacebookShareDialogFailed()
    {
    }
	//==============================================================================
}
