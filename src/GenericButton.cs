using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Button with nothing added; ExecuteInEditMode makes Unity run its callbacks in the editor too.
/// </summary>
[ExecuteInEditMode]
public class GenericButton : Button
{}
