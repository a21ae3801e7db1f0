// Stand-in for Unity's audio and animation (UnityEngine): sources, clips and animators keep their state
// and play nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; }
		bool playing;

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class Animator : Behaviour
	{
		string state;

		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public void SetTrigger(string name) { }
		public void SetBool(string name, bool value) { }
		public void Stop() { state = null; }
	}
}
