/*
 * Adds an image reference to the show, hide and fade behavior inherited from GenericDialog, with
 * no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayWildcardGame : GenericDialog
{
	public Image image;
}
