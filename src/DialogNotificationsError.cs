/*
 * Shared error popup whose title and description callers set before opening it.
 */
using UnityEngine;

using UnityEngine.UI;

public class DialogNotificationsError : GenericDialog
{
    public Text labelTitle;
    public Text labelDescription;
}
