// Tuning values shared by the game's parts: the orbit camera's resting view behind the ball.
public static class ConfigParams
{
	// Degrees the camera looks down on the ball.
	public static float camAngleVertical = 25f;
	// Distance from the ball at rest; OrbitCamera adds to it with speed and in the air.
	public static float camDistance = 6f;
}
