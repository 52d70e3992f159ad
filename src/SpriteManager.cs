using UnityEngine;

// The sprites that the menus swap at run time (MonoBehaviour on the "SpriteManager" prefab).
public class SpriteManager : MonoBehaviour
{
	private static SpriteManager instance = null;
	private static GameObject parentObject = null;

	// Level buttons
	public Sprite spriteLevelLocked;
	public Sprite spriteLevelPlayed;
	public Sprite spriteLevelFreePlay;
	public Sprite spriteLevelUnplayable;
	public Sprite spritePointsLocked;
	// Indexed by the points won on a level, 0 to 5.
	public Sprite[] spritePoints = new Sprite[6];

	// Arenas
	public Sprite spriteArenaLocked;
	public Sprite spriteArenaUnlocked;

	// Icons
	public Sprite spriteIconPoint;
	public Sprite spriteIconLife;
	public Sprite spriteIconWildcard;
	public Sprite spriteGiftEnabled;
	public Sprite spriteGiftDisabled;

	// Sound and music buttons
	public Sprite spriteSoundOn;
	public Sprite spriteSoundOff;
	public Sprite spriteMusicOn;
	public Sprite spriteMusicOff;

	public static SpriteManager GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("SpriteManager");
			if (parentObject != null)
				instance = parentObject.GetComponent<SpriteManager>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
	}
}
