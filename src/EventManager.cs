/*
 * Static events, each with one raise method that checks for null and then calls every handler
 * synchronously, so raising an event that nobody listens to does nothing. Parts subscribe in Awake
 * and unsubscribe in OnDestroy, as BulletBall and BulletBallSpawner2 do, since a static event
 * keeps a handler until it is removed and would still call a destroyed part.
 */
using UnityEngine;

// The game's event hub: the world resets on a restart, everything freezes on pause, and touches
// reach whoever listens (the ball, the bubbles).
public static class EventManager
{
	public delegate void WorldResetEventHandler();
	public delegate void GameFreezeStateEventHandler();
	public delegate void OneTouchEventHandler(Vector3 position);
	public delegate void TwoTouchEventHandler(Vector3 position, float distance);

	/// <summary>
	/// WorldResetEvent and AfterWorldResetEvent share one delegate type; on a reset, bullet balls
	/// destroy themselves and bullet spawners restart their delay.
	/// </summary>
	public static event WorldResetEventHandler WorldResetEvent;
	public static event WorldResetEventHandler AfterWorldResetEvent;
	public static event GameFreezeStateEventHandler GameFreezeEvent;
	public static event GameFreezeStateEventHandler GameUnfreezeEvent;
	public static event OneTouchEventHandler OneTouchBeginEvent;
	public static event OneTouchEventHandler OneTouchMoveEvent;
	public static event OneTouchEventHandler OneTouchEndEvent;
	public static event TwoTouchEventHandler TwoTouchBeginEvent;
	public static event TwoTouchEventHandler TwoTouchMoveEvent;
	public static event TwoTouchEventHandler TwoTouchEndEvent;

	public static void WorldReset()
	{
		// Handlers run in the order they subscribed, and one that throws stops the ones after it.
		if (WorldResetEvent != null) WorldResetEvent();
	}

	// Raised right after WorldReset, once every part has put itself back.
	public static void AfterWorldReset()
	{
		if (AfterWorldResetEvent != null) AfterWorldResetEvent();
	}

	public static void GameFreeze()
	{
		if (GameFreezeEvent != null) GameFreezeEvent();
	}

	public static void GameUnfreeze()
	{
		if (GameUnfreezeEvent != null) GameUnfreezeEvent();
	}

	public static void FireOneTouchBegin(Vector3 position)
	{
		if (OneTouchBeginEvent != null) OneTouchBeginEvent(position);
	}

	public static void FireOneTouchMove(Vector3 position)
	{
		if (OneTouchMoveEvent != null) OneTouchMoveEvent(position);
	}

	public static void FireOneTouchEnd(Vector3 position)
	{
		if (OneTouchEndEvent != null) OneTouchEndEvent(position);
	}

	public static void FireTwoTouchBegin(Vector3 position, float distance)
	{
		if (TwoTouchBeginEvent != null) TwoTouchBeginEvent(position, distance);
	}

	public static void FireTwoTouchMove(Vector3 position, float distance)
	{
		if (TwoTouchMoveEvent != null) TwoTouchMoveEvent(position, distance);
	}

	public static void FireTwoTouchEnd(Vector3 position, float distance)
	{
		if (TwoTouchEndEvent != null) TwoTouchEndEvent(position, distance);
	}
}
