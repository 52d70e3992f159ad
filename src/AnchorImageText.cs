/*
 * Places an image and a text side by side inside this object's RectTransform, either centred as a
 * pair or pushed to its left or right edge, with a gap between them and separate vertical offsets.
 * DoAlign does the layout and caches the sizes it used. Update runs it again when the text size no
 * longer matches the cache, and it also runs whenever a GenericDialog raises its enabled event.
 */
using UnityEngine;
using UnityEngine.UI;
using Teltavex;

[ExecuteInEditMode]
public class AnchorImageText : MonoBehaviour 
{

    private RectTransform rectTransform;

	public Image image;
	public Text text;

	/// <summary>
	/// Any value other than center, left or right leaves both x positions unchanged, and only y is
	/// rewritten.
	/// </summary>
	public HAlign horizontalAlign = HAlign.center;

	public float spaceBetween = 12f;

	public float imageYOffset = 0f;
	public float textYOffset = 0f;

	// private stuff
	private Vector2 currentImageSize;
	private Vector2 currentTextSize;
	private Vector2 currentAnchorSize;

    private void Start()
    {
        currentImageSize = Vector2.zero;
        currentTextSize = Vector2.zero;
        currentAnchorSize = Vector2.zero;

        // This subscription is paired with the removal in OnDestroy, so the static event lets go
        // of this component when it is destroyed.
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
        // Only the text size is watched, so changing just the image size or the spacing does not
        // realign. Start zeroes the cache, so the first frame realigns unless the text has zero
        // size.
        if (currentTextSize != text.rectTransform.sizeDelta)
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

        currentImageSize = image.rectTransform.sizeDelta;
        currentTextSize = text.rectTransform.sizeDelta;
        currentAnchorSize = rectTransform.sizeDelta;

        Vector2 newImagePosition = image.rectTransform.anchoredPosition;
        Vector2 newTextPosition = text.rectTransform.anchoredPosition;

        float totalWidth = currentImageSize.x + spaceBetween + currentTextSize.x;

        if (horizontalAlign == HAlign.center)
        {
            // Each anchoredPosition is treated as the element's centre. Example: image 40 wide,
            // text 100 wide, gap 12, anchor at x 0 gives a total of 152, the image at -56 and the
            // text at 26, which leaves exactly 12 between their edges.
            newImagePosition.x = rectTransform.anchoredPosition.x - totalWidth / 2f + currentImageSize.x / 2f;
            newTextPosition.x = rectTransform.anchoredPosition.x + totalWidth / 2f - currentTextSize.x / 2f;
        }
        else if (horizontalAlign == HAlign.left)
        {
            newImagePosition.x = rectTransform.anchoredPosition.x - currentAnchorSize.x / 2f + currentImageSize.x / 2f;
            newTextPosition.x = rectTransform.anchoredPosition.x - currentAnchorSize.x / 2f + currentImageSize.x + spaceBetween + currentTextSize.x / 2f;
        }
        else if (horizontalAlign == HAlign.right)
        {
            newImagePosition.x = rectTransform.anchoredPosition.x + currentAnchorSize.x / 2f - currentTextSize.x - spaceBetween - currentImageSize.x / 2f;
            newTextPosition.x = rectTransform.anchoredPosition.x + currentAnchorSize.x / 2f - currentTextSize.x / 2f;
        }

        newImagePosition.y = rectTransform.anchoredPosition.y + imageYOffset;
        newTextPosition.y = rectTransform.anchoredPosition.y + textYOffset;

        image.rectTransform.anchoredPosition = newImagePosition;
        text.rectTransform.anchoredPosition = newTextPosition;
    }
}
