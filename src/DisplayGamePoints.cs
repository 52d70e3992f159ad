/*
 * Shows one icon per level point and greys them out in turn as the level time passes each point's
 * time goal. The slider shows how much of the current goal interval remains. Reset, which also
 * runs on enable, restores all icons and loads the goals for the current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGamePoints : GenericDialog
{
	public Image[] points;

	public Image slider;
	public Image sliderBg;

	private float[] timesForLevel;
	private int currentPoints = EconomySettings.maxPointsForLevel;
	/// <summary>
	/// Level time at which the current interval began, i.e. the previous goal that was passed.
	/// </summary>
	private float pointStartTime;


	private void OnEnable ()
	{
		Reset ();
	}

	private void LateUpdate ()
	{
		// Once every point is lost, nothing more is updated.
		if (currentPoints == 0) { return; }
		
		
		float currentLevelTime = Game.levelTime;
		// With 5 points, the goal is timesForLevel[4]; losing one point moves to index 3. For
		// example, start 0, goal 30 and time 15 give a fill of 0.5.
		float currentGoal = timesForLevel[currentPoints - 1];
		if (currentGoal - pointStartTime == 0)
		{
			slider.fillAmount = 1f;
		}
		else
		{
			slider.fillAmount = Mathf.Clamp (1f - ((currentLevelTime - pointStartTime) / (currentGoal - pointStartTime)), 0f, 1f);
		}
		
		
		
		// At most one point is lost per frame; the next interval then starts at the goal just
		// passed.
		if (currentLevelTime > currentGoal)
		{
			points[currentPoints - 1].CrossFadeColor (new Color (0.118f, 0.118f, 0.118f, 1f), 0.1f, true, false);
			currentPoints --;
			
			pointStartTime = currentGoal;
		}
	}
	
	
	
	public void Reset ()
	{
		currentPoints = EconomySettings.maxPointsForLevel;
		pointStartTime = 0f;


		// Level numbers of zero or less use five zero goals, so each frame after time 0 removes
		// one point and the bar stays full.
		if (Game.currentLevelNumber > 0)
		{
			timesForLevel = Economy.GetPointTimesForLevel (Game.currentLevelNumber);
		}
		else
		{
			timesForLevel = new float[5] {0f, 0f, 0f, 0f, 0f};
		}


		for (int i = 0; i < points.Length; i ++)
		{
			// A zero duration resets the icons to white instantly.
			points[i].CrossFadeColor (Color.white, 0f, true, false);
		}
		slider.fillAmount = 1f;
	}



	public override void Show ()
	{
		base.Show ();

		slider.gameObject.SetActive (true);
		sliderBg.gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		base.Hide ();

		slider.gameObject.SetActive (false);
		sliderBg.gameObject.SetActive (false);
	}
}
