/*
 * Arena variant that shows a cross-promotion banner in the level map instead of level slots. Init
 * forces the arena number to −1, so IsLocked returns false, and caches the Go button's
 * RectTransform. UpdateAspect uses that cached transform to size the button to its remotely
 * supplied label. IsFullyVisible reports whether a marker is in view and records the shown event
 * each time it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaCrossPromo : Arena
{
    public Image imageGradient;
    public Image imageLogo;
    public Image imageLogoTitle;
    private RectTransform buttonGoRT;
    public Button buttonGo;

    public Text buttonGoLabel;

    public Image fullyVisibleMarker;

    public override void Init()
    {
        this.arenaNumber = -1;
        this.lockedAspect = false;
        this.name = "Arena Cross Promo";
        this.buttonGoRT = buttonGo.GetComponent<RectTransform>();
    }

    public bool IsFullyVisible()
    {
        // Tests a dedicated marker element rather than this arena's own rectTransform.
        bool visible = scrollLevels.scrollController.IsItemVisible(fullyVisibleMarker.rectTransform);
        if (visible)
        {
            DialogCrossPromo.TrackCrossPromoWasShown();
        }
        return visible;
    }

    public override void SetParenting()
    {
        this.titleLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.titleLabel.rectTransform.SetAsFirstSibling();
        this.imageGradient.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
        this.imageLogo.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
        this.imageLogoTitle.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
        // Moves the button image's transform, which carries the button with it.
        this.buttonGo.image.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BUTTONS));
    }

    public override void UpdateVisibility()
    {
        this.titleLabel.enabled = this.isVisible;
        this.imageGradient.enabled = this.isVisible;
        this.imageLogo.enabled = this.isVisible;
        this.imageLogoTitle.enabled = this.isVisible;
        this.buttonGo.gameObject.SetActive(this.isVisible);
    }

    public override void UpdateAspect()
    {
        buttonGoLabel.text = RemoteVariables.crossPromoButtonLabel;
        // Width becomes the label's preferred width plus 130 units, and height is kept; this
        // relies on buttonGoRT being set in Init.
        buttonGoRT.sizeDelta = new Vector2(buttonGoLabel.preferredWidth + 130, buttonGoRT.sizeDelta.y);
    }

    public void OnButtonGo()
    {
        CustomAnalytics.LogUIEvent("Cross Promotion", "Banner Click");
        DialogCrossPromo.TakeAction();
    }
}
