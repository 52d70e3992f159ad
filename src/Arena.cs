/*
 * Base class for one arena section of a scrollable level map; each arena covers six consecutive
 * level numbers. Init names and numbers the level slots and removes slots past
 * Globals.levelsCount. SetParenting then moves each piece into shared scrollLevels layers so the
 * parts draw in separate stacking layers, and it records each title's anchored position.
 * OnScrollMove toggles enabled flags when the arena enters or leaves view. UpdateAspect restyles
 * the slots from Economy data as locked, unplayable, played or fully scored, and subclasses
 * override these virtual steps for other layouts.
 */
using UnityEngine;
using UnityEngine.UI;


public class Arena : MonoBehaviour
{
    [Space(10)]
    public int arenaNumber = -1;
    /// <summary>
    /// Passed to the scroll controller to test whether this arena is on screen.
    /// </summary>
    public RectTransform rectTransform;
    public ScrollLevels scrollLevels;
    /// <summary>
    /// Cached so UpdateVisibility runs only when visibility actually changes.
    /// </summary>
    public bool isVisible = true;
    public bool lockedAspect = true;

    [Space(10)]
    public Image titleBg;
    public Text titleLabel;
    /// <summary>
    /// Parallel arrays indexed by slot within the arena; index i in each array refers to the same
    /// level.
    /// </summary>
    public Image[] levelsBg;
    public Image[] levelsPoints;
    public Image[] levelsWildcards;
    public Text[] levelsTitle;
    public ButtonLevel[] levelsButton;

    // Saved Properties
    [HideInInspector]
    public Vector2[] levelsTitleInitialPositions;

    void Start()
    {
        // Subscribes to a static event, which is why OnDestroy removes the handler again.
        ScrollRectController.ScrollMovedEvent += OnScrollMove;
    }
    void OnDestroy()
    {
        ScrollRectController.ScrollMovedEvent -= OnScrollMove;
    }

    void OnScrollMove()
    {
        bool newVisibleValue = scrollLevels.scrollController.IsItemVisible(rectTransform);
        if (isVisible != newVisibleValue)
        {
            isVisible = newVisibleValue;
            UpdateVisibility();
        }
    }
    public virtual void Init()
    {
        this.name = "Arena " + this.arenaNumber.ToString();
        this.titleLabel.text = "竞技场 " + this.arenaNumber.ToString();
        this.titleBg.name = "arena_" + this.arenaNumber.ToString() + "_" + this.titleBg.name;
        this.titleLabel.name = "arena_" + this.arenaNumber.ToString() + "_" + this.titleLabel.name;
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            // Arena n holds levels 6(n−1)+1 through 6n; e.g. arena 3, slot 2 gives 12 + 2 + 1 =
            // 15.
            int levelNumber = ((this.arenaNumber - 1) * 6) + i + 1;
            if (levelNumber <= Globals.levelsCount)
            {
                this.levelsTitle[i].text = levelNumber.ToString();
                this.levelsButton[i].levelNumber = levelNumber;
                this.levelsButton[i].gameMode = GameMode.Normal;

                this.levelsBg[i].name = "bg level " + levelNumber.ToString();
                this.levelsPoints[i].name = "points level " + levelNumber.ToString();
                this.levelsTitle[i].name = "label level " + levelNumber.ToString();
                this.levelsButton[i].name = "button level " + levelNumber.ToString();
                this.levelsWildcards[i].name = "wildcard level " + levelNumber.ToString();
            }
            else
            {
                // Slots past the last level lose their title's parent object; SetParenting skips
                // them with the same level check.
                GameObject.Destroy(this.levelsTitle[i].transform.parent.gameObject);
            }
        }
    }

    public virtual void SetParenting()
    {
        // Sized for six slots, matching the six levels per arena.
        this.levelsTitleInitialPositions = new Vector2[6];

        // Each piece goes to a specific shared layer, so pieces from all arenas in that layer draw
        // together whichever arena owns them.
        this.titleBg.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
        this.titleLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.titleLabel.rectTransform.SetAsFirstSibling();
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            int levelNumber = ((this.arenaNumber - 1) * 6) + i + 1;
            if (levelNumber <= Globals.levelsCount)
            {
                // The original container is captured before its children are moved out, and is
                // destroyed once they have left.
                GameObject o = this.levelsTitle[i].transform.parent.gameObject;
                this.levelsBg[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
                this.levelsPoints[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
                this.levelsWildcards[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BACKGROUND));
                this.levelsTitle[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
                this.levelsTitle[i].rectTransform.SetAsLastSibling();
                this.levelsButton[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_BUTTONS));
                GameObject.Destroy(o);
                // Read after reparenting, so the stored value is relative to the new layer parent.
                this.levelsTitleInitialPositions[i] = this.levelsTitle[i].rectTransform.anchoredPosition;
            }
        }
    }

    public virtual void UpdateVisibility()
    {
        // Toggles component enabled flags rather than GameObject activity.
        this.titleBg.enabled = this.isVisible;
        this.titleLabel.enabled = this.isVisible;
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            // Slot entries may be null, and those slots are skipped.
            if (this.levelsBg[i] != null)
            {
                this.levelsBg[i].enabled = this.isVisible;
                this.levelsPoints[i].enabled = this.isVisible;
                this.levelsTitle[i].enabled = this.isVisible;
                this.levelsButton[i].enabled = this.isVisible;
                this.levelsWildcards[i].enabled = this.isVisible;
            }
        }
    }

    public virtual void UpdateAspect()
    {
        // Without an Economy instance there is no level data, so the current look is kept.
        if (!(Economy.hasInstance))
        {
            return;
        }

        // In a locked arena, every slot shows the locked look with a lowered, larger title and
        // with no points or wildcard image.
        if (IsLocked())
        {
            this.lockedAspect = true;
            for (int i = 0; i < this.levelsBg.Length; i++)
            {
                if (this.levelsTitle[i] != null)
                {
                    this.levelsTitle[i].color = new Color(85 / 255.0f, 91 / 255.0f, 92 / 255.0f);
                    // The title is moved 76 units down from its saved position; played levels use
                    // the saved position unchanged.
                    this.levelsTitle[i].rectTransform.anchoredPosition = this.levelsTitleInitialPositions[i] + new Vector2(0, -76);
                    this.levelsTitle[i].fontSize = 80;
                }
                if (this.levelsBg[i] != null)
                {
                    this.levelsBg[i].sprite = SpriteManager.GetInstance().spriteLevelLocked;
                    this.levelsPoints[i].sprite = SpriteManager.GetInstance().spritePointsLocked;
                    this.levelsPoints[i].gameObject.SetActive(false);
                    this.levelsWildcards[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            this.lockedAspect = false;
            for (int i = 0; i < this.levelsBg.Length; i++)
            {
                if (this.levelsTitle[i] != null)
                {
                    this.levelsTitle[i].color = Color.white;
                }
                if (this.levelsBg[i] != null)
                {
                    int levelNumber = ((this.arenaNumber - 1) * 6) + i + 1;
                    Economy.LevelData levelData;

                    levelData = Economy.GetLevelData(levelNumber);

                    this.levelsBg[i].sprite = SpriteManager.GetInstance().spriteLevelPlayed;
                    // currentPoints indexes spritePoints directly, so it must lie within that
                    // array's bounds.
                    this.levelsPoints[i].sprite = SpriteManager.GetInstance().spritePoints[levelData.currentPoints];
                    if (levelData.record > 0)
                    {
                        this.levelsTitle[i].color = Color.white;
                        this.levelsTitle[i].rectTransform.anchoredPosition = this.levelsTitleInitialPositions[i];
                        // Levels at maxPointsForLevel get the free-play background and show the
                        // wildcard instead of the points image.
                        if (levelData.currentPoints == EconomySettings.maxPointsForLevel)
                        {
                            this.levelsBg[i].sprite = SpriteManager.GetInstance().spriteLevelFreePlay;
                            this.levelsPoints[i].gameObject.SetActive(false);
                            this.levelsWildcards[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            this.levelsPoints[i].gameObject.SetActive(true);
                            this.levelsWildcards[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        this.levelsTitle[i].color = Color.white;
                        this.levelsTitle[i].rectTransform.anchoredPosition = this.levelsTitleInitialPositions[i] + new Vector2(0, -76);
                        this.levelsPoints[i].gameObject.SetActive(false);
                        this.levelsWildcards[i].gameObject.SetActive(false);
                        // An unplayed level more than one past the highest finished level looks
                        // unplayable unless arenas were purchased; e.g. with level 8 finished,
                        // level 9 stays playable and level 10 looks unplayable.
                        if (levelNumber > (Economy.GetHighestFinishedLevel(false) + 1) && !Economy.arenasPurchased)
                        {
                            this.levelsTitle[i].color = new Color(236f / 255, 217 / 255f, 191 / 255f, 1);
                            this.levelsBg[i].sprite = SpriteManager.GetInstance().spriteLevelUnplayable;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reports unlocked when there is no Economy instance, when the arena number is below 1, when
    /// arenas were purchased, or when total points reach the arena's unlock threshold.
    /// </summary>
    public virtual bool IsLocked()
    {
        if (!(Economy.hasInstance))
        {
            return false;
        }

        if (arenaNumber < 1)
        {
            return false;
        }

        if (Economy.arenasPurchased)
        {
            return false;
        }

        if (Economy.totalPoints < EconomySettings.GetUnlockPointsForArena(this.arenaNumber))
        {
            return true;
        }
        return false;
    }
}
