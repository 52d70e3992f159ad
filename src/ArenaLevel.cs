/*
 * Regular arena that adds a center badge and a timed special offer bubble to the base arena
 * behavior. While the arena is locked, the badge shows the points needed to unlock it. Once
 * unlocked, it shows the sum of points earned in the arena's level buttons. One coroutine instance
 * made in Init drives the offer countdown: ShowSpecialOffer starts it, it refreshes the text each
 * second, and HideSpecialOffer stops it. UpdateAspect, a tap on the locked arena and a level tap
 * each call HideSpecialOffer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArenaLevel : Arena
{
    public Image centerBg;
    public Image centerLockedLock;
    public Image centerLockedPoint;
    public Text centerLockedLabel;
    public Image centerUnlockedPoint;
    public Text centerUnlockedLabel;
    public GameObject specialOfferBubble;
    public Text specialOfferCountdown;
    public Button buttonArena;
    /// <summary>
    /// Sum of points from this arena's level buttons, recomputed in UpdateAspect.
    /// </summary>
    public int currentPoints;
    /// <summary>
    /// Prevents the countdown coroutine from being started a second time while it runs.
    /// </summary>
    private bool isShowingSpecialOffer;
    /// <summary>
    /// UpdateAspect clears this once the arena is unlocked, so after that the offer is not shown
    /// from UpdateVisibility.
    /// </summary>
    public bool CanShowSpecialOffer;
    /// <summary>
    /// One enumerator is reused for every start and stop, so StopCoroutine stops the same instance
    /// that was started.
    /// </summary>
    IEnumerator countdown;
    public override void Init()
    {
        base.Init();
        // Must exist before ShowSpecialOffer or HideSpecialOffer runs, since both pass it to the
        // coroutine calls.
        this.countdown = UpdateCountdown();

        this.centerBg.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerBg.name;
        this.centerLockedLock.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerLockedLock.name;
        this.centerLockedPoint.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerLockedPoint.name;
        this.centerLockedLabel.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerLockedLabel.name;
        this.centerUnlockedPoint.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerUnlockedPoint.name;
        this.centerUnlockedLabel.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerUnlockedLabel.name;

        this.buttonArena.name = this.buttonArena.name + " " + this.arenaNumber.ToString();

        int unlockPoints = EconomySettings.GetUnlockPointsForArena(arenaNumber);
        this.centerLockedLabel.text = unlockPoints.ToString();

        // The label and point icon shift by digit count in three cases: under 10, under 100, and
        // 100 or more.
        if (unlockPoints < 10)
        {
            this.centerLockedLabel.rectTransform.anchoredPosition = new Vector2(15, this.centerLockedLabel.rectTransform.anchoredPosition.y);
            this.centerLockedPoint.rectTransform.anchoredPosition = new Vector2(59, this.centerLockedPoint.rectTransform.anchoredPosition.y);
        }
        else if (unlockPoints < 100)
        {
            this.centerLockedLabel.rectTransform.anchoredPosition = new Vector2(-7, this.centerLockedLabel.rectTransform.anchoredPosition.y);
            this.centerLockedPoint.rectTransform.anchoredPosition = new Vector2(37, this.centerLockedPoint.rectTransform.anchoredPosition.y);
        }
        else
        {
            this.centerLockedLabel.rectTransform.anchoredPosition = new Vector2(-26, this.centerLockedLabel.rectTransform.anchoredPosition.y);
            this.centerLockedPoint.rectTransform.anchoredPosition = new Vector2(18, this.centerLockedPoint.rectTransform.anchoredPosition.y);
        }

    }

    public override void SetParenting()
    {
        base.SetParenting();

        this.centerBg.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
        this.centerLockedLock.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
        this.centerLockedPoint.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
        this.centerLockedLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.centerLockedLabel.rectTransform.SetAsLastSibling();
        this.centerUnlockedPoint.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
        this.centerUnlockedLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.centerUnlockedLabel.rectTransform.SetAsLastSibling();
        this.buttonArena.GetComponent<RectTransform>().SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BUTTONS));
        this.specialOfferBubble.GetComponent<RectTransform>().SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BUTTONS));
    }

	public override void UpdateVisibility()
    {
        base.UpdateVisibility();

        this.centerBg.enabled = this.isVisible;
        this.centerLockedLock.enabled = this.isVisible;
        this.centerLockedPoint.enabled = this.isVisible;
        this.centerLockedLabel.enabled = this.isVisible;
        this.centerUnlockedPoint.enabled = this.isVisible;
        this.centerUnlockedLabel.enabled = this.isVisible;
        // The offer is only tried while visible, and ShowSpecialOffer skips it if it is already
        // showing.
        if (CanShowSpecialOffer && this.isVisible)
        {
            ShowSpecialOffer();
        }
    }

    public override void UpdateAspect()
    {
        if (!Economy.hasInstance)
        {
            return;
        }

        base.UpdateAspect();

        // Update current points
        this.currentPoints = 0;
        // Null buttons are skipped and add nothing to the sum.
        for (int i = 0; i < this.levelsButton.Length; i++)
        {
            if (this.levelsButton[i] != null)
            {
                this.currentPoints += Economy.GetLevelData(this.levelsButton[i].levelNumber).currentPoints;

            }
        }
        this.centerUnlockedLabel.text = this.currentPoints.ToString();
        // Hidden before the lock check, so each update starts without the bubble; it can reappear
        // on a later visibility change.
        HideSpecialOffer();

        if (IsLocked())
        {
            // The arena button is active only while locked, and OnButtonArena also acts only when
            // locked.
            this.buttonArena.gameObject.SetActive(true);
            this.centerBg.sprite = SpriteManager.GetInstance().spriteArenaLocked;
            this.centerLockedLock.gameObject.SetActive(true);
            this.centerLockedPoint.gameObject.SetActive(true);
            this.centerLockedLabel.gameObject.SetActive(true);
            this.centerUnlockedPoint.gameObject.SetActive(false);
            this.centerUnlockedLabel.gameObject.SetActive(false);
        }
        else
        {
            this.buttonArena.gameObject.SetActive(false);
            this.centerBg.sprite = SpriteManager.GetInstance().spriteArenaUnlocked;
            this.centerLockedLock.gameObject.SetActive(false);
            this.centerLockedPoint.gameObject.SetActive(false);
            this.centerLockedLabel.gameObject.SetActive(false);

            this.centerUnlockedPoint.gameObject.SetActive(true);
            this.centerUnlockedLabel.gameObject.SetActive(true);
            this.CanShowSpecialOffer = false;
        }
    }

    public void ShowSpecialOffer()
    {
        if (Economy.CanShowSpecialOfferUnlockAll() && !isShowingSpecialOffer)
        {
            isShowingSpecialOffer = true;
            specialOfferBubble.gameObject.SetActive(true);
            assignCountdownText();
            StartCoroutine(countdown);
        }
    }

    public void HideSpecialOffer()
    {
        isShowingSpecialOffer = false;
        specialOfferBubble.gameObject.SetActive(false);
        StopCoroutine(countdown);
    }

    public void OnButtonArena()
    {
        if (IsLocked())
        {
            // Opens the arena's first slot level, e.g. level 7 for arena 2.
            UserInterface.GetInstance().OnLevelTap(this.levelsButton[0].levelNumber, GameMode.Normal);
            HideSpecialOffer();
        }
    }

    /// <summary>
    /// Ticks once a second until stopped, and hides the bubble itself once the offer is no longer
    /// available.
    /// </summary>
    IEnumerator UpdateCountdown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (!Economy.CanShowSpecialOfferUnlockAll())
            {
                HideSpecialOffer();
            }
            else
            {
                assignCountdownText();
            }
        }
    }

    private void assignCountdownText()
    {
        // Combines a fixed prefix with the remaining time reported by Economy.
        specialOfferCountdown.text = "剩余时间 " + Economy.SpecialOfferTimeLeft();
    }

    public void OnLevelTapped()
    {
        HideSpecialOffer();
    }
}
