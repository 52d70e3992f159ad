using System.Linq;
using Play;

/// <summary>A player at the console start: the scene as play/ builds it, driven by its typed commands.</summary>
public static class Player
{
	/// <summary>A first start on a new device, through the consent and help dialogs to the menu.</summary>
	public static string NewDevice()
	{
		string folder = World.Fresh();
		Scene.Build(folder);
		Do("wait 3", "click dialogConsent OnAgeToggle", "click UI OnButtonConsent", "wait 1", "key escape", "wait 1");
		return folder;
	}

	/// <summary>The next start on the same device.</summary>
	public static void Restart(string folder)
	{
		Do("quit");
		World.Restart(folder);
		Scene.Build(folder);
		Do("wait 3");
	}

	/// <summary>Runs the lines and returns what they print.</summary>
	public static string Do(params string[] lines)
	{
		return string.Join("\n", lines.Select(Commands.Run).Where(s => s.Length > 0));
	}

	/// <summary>From the menu into level n in Normal mode, ready for the first swipe.</summary>
	public static void Enter(int level)
	{
		Do("click \"button level " + level + "\" OnButton", "wait 1", "click dialogPlayPoints OnButtonPlay", "wait 3");
	}

	/// <summary>The device left on for the given seconds, run in one-second frames.</summary>
	public static void Idle(int seconds)
	{
		UnityEngine.Time.captureDeltaTime = 1;
		Do("wait " + seconds);
		UnityEngine.Time.captureDeltaTime = 0;
	}

	public static string Show()
	{
		return Do("show");
	}
}
