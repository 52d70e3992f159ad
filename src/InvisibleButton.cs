/*
 * A Graphic that reports a hit for every raycast but contributes no vertices, acting as an
 * invisible clickable area.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InvisibleButton: Graphic
{
	public override bool Raycast (Vector2 sp, Camera eventCamera)
	{
		return true;
	}

	protected override void OnFillVBO (List<UIVertex> vbo)
	{
		return;
	}
}
