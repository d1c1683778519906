// Stand-in for Unity's UnityEngine audio, particles and text assets (plain holders; audio plays on in frame time).

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		public float time;
		bool _playing;

		public bool isPlaying { get { return _playing; } }

		public void Play() { _playing = clip != null; }
		public void Pause() { _playing = false; }
		public void Stop() { _playing = false; time = 0f; }

		void Awake()
		{
			if (playOnAwake)
				Play();
		}

		// The clip plays on with frame time; at its end it stops, or starts over when looping.
		void Update()
		{
			if (!_playing)
				return;
			time += Time.deltaTime * pitch;
			float length = clip == null ? 0f : clip.length;
			if (time < length)
				return;
			if (loop && length > 0f)
				time %= length;
			else
				Stop();
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f, startSize = 1f, startLifetime = 5f;
		public Color startColor = Color.white;
		public float time;
		int _count;

		public int particleCount { get { return _count; } }

		public void Play() { }
		public void Stop() { }
		public void Clear() { _count = 0; }
		public void Emit(int count) { _count += count; }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) { _count++; }
	}

	public class TextAsset : Object
	{
	}
}
