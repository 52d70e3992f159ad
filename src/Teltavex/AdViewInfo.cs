namespace Teltavex
{
	// What one ad request came to, passed with every ad event.
	public class AdViewInfo
	{
		public bool adDidShow;
		public AdType adType;
	}
}
