/*
 * A level button that forwards its per-instance level number and game mode to UserInterface when
 * pressed.
 */
using UnityEngine;

using UnityEngine.UI;




public class ButtonLevel : MonoBehaviour

{

	public int levelNumber = -1;

	public GameMode gameMode = GameMode.Unknown;



	public Button button;

	public RectTransform rectTransform;



	public void OnButton()

	{

		UserInterface.GetInstance().OnLevelTap(levelNumber, gameMode);

	}

}
