/*
 * Places two texts side by side inside this object's RectTransform, either centred as a pair or
 * pushed to its left or right edge, with a gap and a separate vertical offset for each. DoAlign
 * does the layout and caches both sizes. Update runs it again when either text's size differs from
 * the cache, and it also runs on each GenericDialog enabled event.
 */
using UnityEngine;
using UnityEngine.UI;
using Teltavex;

[ExecuteInEditMode]
public class AnchorTextText : MonoBehaviour 
{
	private RectTransform rectTransform;

	public Text text1;
	public Text text2;
	
	/// <summary>
	/// Values other than center, left or right leave both x positions as they were.
	/// </summary>
	public HAlign horizontalAlign = HAlign.center;
	
	public float spaceBetween = 2f;
	
	public float text1YOffset = 0f;
	public float text2YOffset = 0f;
	
	// private stuff
	private Vector2 currentText1Size;
	private Vector2 currentText2Size;
	private Vector2 currentAnchorSize;
	
    private void Start()
    {
        currentText1Size = Vector2.zero;
        currentText2Size = Vector2.zero;
        currentAnchorSize = Vector2.zero;

        GenericDialog.DialogEnabledEvent += OnDialogEnabled;
    }

    private void OnDestroy()
    {
        GenericDialog.DialogEnabledEvent -= OnDialogEnabled;
    }

    private void OnDialogEnabled()
    {
        DoAlign();
    }

    private void Update ()
	{
        // Start zeroes both cached sizes, so the first frame realigns unless both texts have zero
        // size.
        if (currentText2Size != text2.rectTransform.sizeDelta || currentText1Size != text1.rectTransform.sizeDelta)
        {
            DoAlign();
        }
    }
	
	private void DoAlign()
	{
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        currentText1Size = text1.rectTransform.sizeDelta;
		currentText2Size = text2.rectTransform.sizeDelta;
		currentAnchorSize = rectTransform.sizeDelta;
		
		Vector2 newText1Position = text1.rectTransform.anchoredPosition;
		Vector2 newText2Position = text2.rectTransform.anchoredPosition;

		float totalWidth = currentText1Size.x + spaceBetween + currentText2Size.x;
		
		if (horizontalAlign == HAlign.center)
		{
			newText1Position.x = rectTransform.anchoredPosition.x - totalWidth/2f + currentText1Size.x/2f;
			newText2Position.x = rectTransform.anchoredPosition.x + totalWidth/2f - currentText2Size.x/2f;
		}
		else if (horizontalAlign == HAlign.left)
		{
			// Example: anchor 300 wide at x 0, text1 60 wide, text2 80 wide, gap 2 puts text1 at
			// -120 and text2 at -48, with text1's left edge on the anchor's left edge at -150.
			newText1Position.x = rectTransform.anchoredPosition.x - currentAnchorSize.x/2f + currentText1Size.x/2f;
			newText2Position.x = rectTransform.anchoredPosition.x - currentAnchorSize.x/2f + currentText1Size.x + spaceBetween + currentText2Size.x/2f;
		}
		else if (horizontalAlign == HAlign.right)
		{
			// For right alignment text2's right edge meets the anchor's right edge. With the same
			// sizes, text2 sits at 110 and text1 at 38.
			newText1Position.x = rectTransform.anchoredPosition.x + currentAnchorSize.x/2f - currentText2Size.x - spaceBetween - currentText1Size.x/2f;
			newText2Position.x = rectTransform.anchoredPosition.x + currentAnchorSize.x/2f - currentText2Size.x/2f;
		}
		
		
		newText1Position.y = rectTransform.anchoredPosition.y+text1YOffset;
		newText2Position.y = rectTransform.anchoredPosition.y+text2YOffset;

		text1.rectTransform.anchoredPosition = newText1Position;
		text2.rectTransform.anchoredPosition = newText2Position;
	}
}
