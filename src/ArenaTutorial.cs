/*
 * Arena subclass that keeps all base behavior unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaTutorial : Arena
{
}
