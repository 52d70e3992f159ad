/*
 * One notification row: shows the reward that Economy reports for its notification name, and
 * slides to a given anchored position with a short tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotificationItem : GenericDialog
{
	public DialogNotifications dialogNotifications;
	public NotificationsManager.NotificationName notificationName;

	public Button buttonSelf;
	public Image iconMain;
	public Text labelTitle;
	public Text labelDescription;
	public Image iconQuantity;
	public Text labelQuantity;
	

	private Tweener tweenMove;
	
	
	
	public void UpdateQuantity ()
	{
		int quantity = Economy.GetNotificationReward (notificationName);
		// The reward is shown with a plus sign, e.g. "+5".
		labelQuantity.text = "+" + quantity.ToString ();
	}
	
	
	
	public void MoveToPosition (Vector2 position, float delay = 0f)
	{
		// Killing the previous move lets the newest target win when calls overlap.
		if (tweenMove != null)
		{
			tweenMove.Kill ();
			tweenMove = null;
		}

		
		// No tween is started when the row is already at the target; only a log line is written.
		if (rectTransform.anchoredPosition != position)
		{
			// Takes 0.2 s after the given delay; the true argument snaps positions to whole units.
			tweenMove = rectTransform.DOAnchorPos (position, 0.2f, true).SetEase (Ease.OutSine).SetDelay (delay);
		}
		else { Debug.Log ("move not needed " + name); }
	}
}
