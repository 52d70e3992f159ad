/*
 * Writes Game.levelTime as mm:ss and hundredths on every LateUpdate, and shows zero when enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGameTime : GenericDialog
{
	public Text minsecText;
	public Text hundredsText;




	private void OnEnable ()
	{
		Reset ();
	}

	private void LateUpdate ()
	{
		UpdateTime (Game.levelTime);
	}



	private void UpdateTime (float timeInSeconds)
	{
		int min;
		int sec;
		int hun;
	
		// Splits the seconds into minutes, seconds and hundredths, each shown with two digits.
		Teltavex.Utils.GetSplitedTime (timeInSeconds, out min, out sec, out hun);
		
		minsecText.text = min.ToString ("00") + ":" + sec.ToString ("00") + ".";
		hundredsText.text = hun.ToString ("00");
	}
	
	
	
	public void Reset ()
	{
		UpdateTime (0f);
	}
}
