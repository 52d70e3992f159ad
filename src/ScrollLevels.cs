using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// The menu's map of arenas: sets the arenas up on their shared layers, keeps their look in step
// with the saved progress, highlights the next level to play, and animates new points, arena
// unlocks and fades.
public class ScrollLevels : MonoBehaviour
{
	public ScrollRectController scrollController;
	// Index 0 is the tutorial arena; index n (1 to Globals.arenaCount) is arena n, then any others.
	public Arena[] arenas;
	// One container per ScrollLayer value, under the scroll content.
	public RectTransform[] layers;
	public CanvasGroup canvasGroup;
	public float highlightScale = 1.15f;

	private int animations = 0;
	private Coroutine fading;

	public bool isAnimating
	{
		get { return animations > 0; }
	}

	public float alpha
	{
		get { return canvasGroup.alpha; }
	}

	void Start()
	{
		// Init names the parts and SetParenting needs those names and destroyed slots, and the
		// look needs the positions that SetParenting saves.
		for (int i = 0; i < arenas.Length; i++)
		{
			arenas[i].scrollLevels = this;
			arenas[i].Init();
			arenas[i].SetParenting();
			arenas[i].UpdateAspect();
			arenas[i].UpdateVisibility();
		}
		UpdateSpecialOffer();
		ScrollRectController.ScrollArrivedEvent += OnScrollingFinish;
		ScrollRectController.ScrollDragEndEvent += OnScrollingFinish;
	}

	void OnDestroy()
	{
		ScrollRectController.ScrollArrivedEvent -= OnScrollingFinish;
		ScrollRectController.ScrollDragEndEvent -= OnScrollingFinish;
	}

	// Where the map comes to rest with the cross-promotion banner in full view, the banner records
	// its impression.
	void OnScrollingFinish()
	{
		for (int i = 0; i < arenas.Length; i++)
		{
			if (arenas[i] is ArenaCrossPromo)
			{
				((ArenaCrossPromo)arenas[i]).IsFullyVisible();
			}
		}
	}

	public RectTransform GetLayer(int layer)
	{
		return layers[layer];
	}

	public void UpdateAspect()
	{
		for (int i = 0; i < arenas.Length; i++)
		{
			arenas[i].UpdateAspect();
		}
		UpdateSpecialOffer();
	}

	// While the unlock-all offer runs, the first locked arena carries its bubble; every other arena
	// drops it.
	public void UpdateSpecialOffer()
	{
		bool canShow = Economy.CanShowSpecialOfferUnlockAll();
		bool firstLocked = true;
		for (int i = 0; i < arenas.Length; i++)
		{
			ArenaLevel arena = arenas[i] as ArenaLevel;
			if (arena == null)
			{
				continue;
			}
			bool locked = arena.IsLocked();
			if (canShow && locked && firstLocked)
			{
				arena.CanShowSpecialOffer = true;
				if (arena.isVisible)
				{
					arena.ShowSpecialOffer();
				}
			}
			else if (arena.CanShowSpecialOffer)
			{
				arena.CanShowSpecialOffer = false;
				arena.HideSpecialOffer();
			}
			firstLocked &= !locked;
		}
	}

	// The next level to play is the one after the highest finished level; both outputs are -1 when
	// there is none or its arena is still locked.
	public void GetHighlightLevel(out int arena, out int level)
	{
		arena = -1;
		level = Economy.GetHighestFinishedLevel(true) + 1;
		if (level > Globals.levelsCount || (level - 1) / 6 + 1 >= arenas.Length || arenas[(level - 1) / 6 + 1].IsLocked())
		{
			level = -1;
			return;
		}
		arena = (level - 1) / 6 + 1;
	}

	public void StartHighlightNextLevel()
	{
		int arena, level;
		GetHighlightLevel(out arena, out level);
		if (level == -1)
		{
			StopHighlightNextLevel();
			return;
		}
		UserInterface.GetInstance().StartHighlighting(arenas[arena].levelsBg[(level - 1) % 6].rectTransform, highlightScale);
	}

	public void StopHighlightNextLevel()
	{
		UserInterface.GetInstance().StopHighlighting();
	}

	// Scrolls to the level and steps its points marker from one count to the other, then refreshes its
	// arena's look.
	public void ShowLevelPoints(int level, int from, int to)
	{
		animations++;
		StartCoroutine(LevelPointsCo(level, from, to));
	}

	IEnumerator LevelPointsCo(int level, int from, int to)
	{
		Arena arena = arenas[(level - 1) / 6 + 1];
		scrollController.ScrollHorizontalToChild(arena.rectTransform);
		while (scrollController.isScrolling)
		{
			yield return null;
		}
		Image points = arena.levelsPoints[(level - 1) % 6];
		points.gameObject.SetActive(true);
		for (int p = from + 1; p <= to; p++)
		{
			points.sprite = SpriteManager.GetInstance().spritePoints[p];
			yield return Pulse(points.rectTransform, 1.3f, 0.3f);
		}
		arena.UpdateAspect();
		animations--;
	}

	// Shows the arena unlocked, after scrolling to it when asked; with pulse its title bounces once.
	public void ShowUnlockArena(int arena, bool scrollTo, bool pulse)
	{
		animations++;
		StartCoroutine(UnlockArenaCo(arenas[arena], scrollTo, pulse));
	}

	IEnumerator UnlockArenaCo(Arena arena, bool scrollTo, bool pulse)
	{
		if (scrollTo)
		{
			scrollController.ScrollHorizontalToChild(arena.rectTransform);
		}
		while (scrollController.isScrolling)
		{
			yield return null;
		}
		arena.UpdateAspect();
		UpdateSpecialOffer();
		if (pulse)
		{
			yield return Pulse(arena.titleBg.rectTransform, 1.2f, 0.4f);
		}
		animations--;
	}

	IEnumerator Pulse(RectTransform target, float scale, float duration)
	{
		for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
		{
			target.localScale = Vector3.one * Mathf.Lerp(scale, 1f, Mathf.Abs(2 * t / duration - 1));
			yield return null;
		}
		target.localScale = Vector3.one;
	}

	public void FadeIn(float duration)
	{
		Fade(1f, duration);
	}

	public void FadeOut(float duration)
	{
		Fade(0f, duration);
	}

	void Fade(float to, float duration)
	{
		if (fading != null)
		{
			StopCoroutine(fading);
		}
		canvasGroup.blocksRaycasts = to > 0;
		fading = StartCoroutine(FadeCo(to, duration));
	}

	IEnumerator FadeCo(float to, float duration)
	{
		float from = canvasGroup.alpha;
		for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
		{
			canvasGroup.alpha = Mathf.Lerp(from, to, t / duration);
			yield return null;
		}
		canvasGroup.alpha = to;
		fading = null;
	}
}
