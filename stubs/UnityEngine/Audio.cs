// Stand-in for the Unity engine: audio. Sources keep their clip, settings and whether they play; nothing is heard.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_started;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying
		{
			get { return m_playing && (loop || clip == null || Time.time - m_started < clip.length); }
		}
		public void Play() { m_playing = true; m_started = Time.time; }
		/// <summary>
		/// Does nothing here, while Unity plays the clip once, layered over whatever the source is
		/// playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_playing = false; }
	}
}
