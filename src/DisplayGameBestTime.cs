/*
 * Shows a stored best time as mm:ss.hh and drains a bar as the current level time approaches it.
 * SetTime stores the time and writes the text. Reset zeroes both and fills the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGameBestTime : GenericDialog
{
	public Text minsecText;
	public Text hundredsText;

	public Image slider;
	public Image sliderBg;
	private float displayTime;
	
	
	
	private void LateUpdate ()
	{
		// A zero time means nothing is set, and skipping here also avoids dividing by zero.
		if (displayTime == 0) { return; }

	
		float currentLevelTime = Game.levelTime;


		// For example, a best time of 20 s at level time 5 s gives 0.75; from 20 s onward the bar
		// stays at 0.
		slider.fillAmount = Mathf.Clamp ((displayTime - currentLevelTime) / displayTime, 0f, 1f);
	}
	
	
	
	private void UpdateTime (float timeInSeconds)
	{
		int min;
		int sec;
		int hun;
		
		Teltavex.Utils.GetSplitedTime (timeInSeconds, out min, out sec, out hun);
		
		minsecText.text = min.ToString ("00") + ":" + sec.ToString ("00") + ".";
		hundredsText.text = hun.ToString ("00");
	}
	
	
	
	public void Reset ()
	{
		displayTime = 0f;
		UpdateTime (0f);
		slider.fillAmount = 1f;
	}
	
	public void SetTime (float timeInSeconds)
	{
		displayTime = timeInSeconds;
		UpdateTime (timeInSeconds);
	}



	/// <summary>
	/// The bar objects are toggled alongside the dialog's own alpha.
	/// </summary>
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
