/*
 * A consent dialog whose OK button stays disabled until age confirmation is toggled on; it cannot
 * be closed by clicking outside it.
 */
using UnityEngine;

using UnityEngine.UI;




public class DialogConsent : GenericDialog

{

	[SerializeField]

	public Button buttonOk;

	[SerializeField]

	public Button toggleAge;



	[SerializeField]

	public Image imageToggleAge;



	[SerializeField]

	public Sprite spriteToggleOn;

	[SerializeField]

	public Sprite spriteToggleOff;



	/// <summary>
	/// Not reset on enable, so a reopened dialog keeps its previous toggle state.
	/// </summary>
	bool ageConfirmed = false;



	#region unity methods

	public override void Start()

	{

		base.Start();



		this.closeWithClickOutside = false;

	}



	void OnEnable()

	{

		UpdateAgeToggle();

		UpdateOkButton();

	}



	void OnDisable()

	{

		if (Globals.appState == AppState.indexTest)

		{

			return;

		}



		if (Globals.appState == AppState.unknown)

			return;

	}

	#endregion



	#region private methods

	void UpdateAgeToggle()

	{

		imageToggleAge.sprite = ageConfirmed ? spriteToggleOn : spriteToggleOff;

	}



	void UpdateOkButton()

	{

		buttonOk.interactable = ageConfirmed;

	}

	#endregion



	#region public methods

	public void OnPrivacyLink()

	{

		Application.OpenURL("http://teltavexgames.example/privacy");

	}



	public void OnAgeToggle()

	{

		ageConfirmed = !ageConfirmed;

		UpdateAgeToggle();

		UpdateOkButton();

	}



	public void SetInteractable(bool state)

	{

		// This switches the components' enabled flag, not interactable; UpdateOkButton then
		// reapplies interactable from the age flag, so the OK button stays greyed out until age is
		// confirmed.
		this.buttonOk.enabled = state;

		this.toggleAge.enabled = state;



		UpdateOkButton();

	}

	#endregion



}
