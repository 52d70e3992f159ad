// Stand-in for UnityEngine's ParticleSystem (Unity is not here): it remembers whether it plays and emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public void Play(bool withChildren = true) => isPlaying = true;
		public void Stop(bool withChildren = true) => isPlaying = false;
		public void Clear(bool withChildren = true) { }
	}
}
