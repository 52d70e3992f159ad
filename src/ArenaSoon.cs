/*
 * Arena variant shown without interactive level slots: it has a title, level backgrounds, level
 * titles and a center label, but no points, wildcards or buttons. Init numbers all slots without
 * checking Globals.levelsCount. SetParenting moves the pieces into the scroll layers but records
 * no initial title positions. UpdateAspect does nothing, so locked and played styling never
 * applies to it.
 */
using UnityEngine;

public class ArenaSoon : Arena
{
    public UnityEngine.UI.Image centerBg;
    public UnityEngine.UI.Text centerLabel;

    public override void Init()
    {
        this.lockedAspect = false;
        // Uses the arena number as set; e.g. arena 5 shows levels 25 through 30.
        this.name = "Arena " + this.arenaNumber.ToString();
        this.titleLabel.text = "竞技场 " + this.arenaNumber.ToString();
        this.titleBg.name = "arena_" + this.arenaNumber.ToString() + "_" + this.titleBg.name;
        this.titleLabel.name = "arena_" + this.arenaNumber.ToString() + "_" + this.titleLabel.name;
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            int levelNumber = ((this.arenaNumber - 1) * 6) + i + 1;
            this.levelsTitle[i].text = levelNumber.ToString();
            this.levelsBg[i].name = "bg level " + levelNumber.ToString();
        }
        this.centerBg.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerBg.name;
        this.centerLabel.name = "arena_" + this.arenaNumber.ToString() + "_" + this.centerLabel.name;
    }

    public override void SetParenting()
    {
        this.titleBg.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
        this.titleLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.titleLabel.rectTransform.SetAsFirstSibling();
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            // The old container is captured before its children move out, then destroyed.
            GameObject o = this.levelsTitle[i].transform.parent.gameObject;
            this.levelsBg[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
            this.levelsTitle[i].rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
            this.levelsTitle[i].rectTransform.SetAsLastSibling();
            Destroy(o);
        }
        this.centerBg.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_TOP));
        this.centerLabel.rectTransform.SetParent(scrollLevels.GetLayer((int)ScrollLayer.CONTAINER_LEVELS));
        this.centerLabel.rectTransform.SetAsLastSibling();
    }

	/// <summary>
	/// Only the pieces this variant owns are toggled; the base method would also touch points,
	/// buttons and wildcards.
	/// </summary>
	public override void UpdateVisibility()
    {
        this.titleBg.enabled = this.isVisible;
        this.titleLabel.enabled = this.isVisible;
        for (int i = 0; i < this.levelsBg.Length; i++)
        {
            if (this.levelsBg[i] != null)
            {
                this.levelsBg[i].enabled = this.isVisible;
                this.levelsTitle[i].enabled = this.isVisible;
            }
        }
        this.centerBg.enabled = this.isVisible;
        this.centerLabel.enabled = this.isVisible;
    }

    /// <summary>
    /// Empty override, so the base styling, which changes points and wildcard images, does not run.
    /// </summary>
    public override void UpdateAspect()
    {
    }
}
