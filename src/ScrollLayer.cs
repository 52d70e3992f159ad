// The map's shared containers, in drawing order; the value is the index that ScrollLevels.GetLayer
// takes.
public enum ScrollLayer
{
	CONTAINER_TOP = 0,
	CONTAINER_BACKGROUND = 1,
	CONTAINER_LEVELS = 2,
	CONTAINER_BUTTONS = 3
}
