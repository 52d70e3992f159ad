/*
 * An error dialog that exposes a title label and a description label for other code to fill.
 */
using UnityEngine;




using UnityEngine.UI;



public class DialogConsentError : GenericDialog

{

	public Text labelTitle;

	public Text labelDescription;

}
