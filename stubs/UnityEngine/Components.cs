// Stand-in for Unity's built-in components: physics bodies and box colliders (no forces or
// gravity), cameras, animation, audio (state only, no sound) and textures (bytes and size only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }

		/// <summary>No forces are simulated: the push is only noted.</summary>
		public void AddForce(Vector3 force) { Debug.Log(name + " pushed with force " + force); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>Axis-aligned: position plus center, of the given size; empty while inactive.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		public override Bounds bounds
		{
			get { return gameObject.activeInHierarchy ? new Bounds(transform.position + center, size) : base.bounds; }
		}
	}

	public class Collision
	{
		public Collision(Collider other) { collider = other; }

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Renderer : Component
	{
		public Vector3 size = new Vector3(1f, 1f, 1f);

		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	/// <summary>Plays nothing: the clip's name is kept, and noted.</summary>
	public class Animation : Behaviour
	{
		string playing;

		public bool Play(string animation)
		{
			playing = animation;
			Debug.Log(name + " plays animation " + animation);
			return true;
		}

		public bool IsPlaying(string animation) { return playing == animation; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>Keeps what would be heard: clip, volume, mute, pitch, playing or paused.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			Debug.Log("sound " + clip.name + ", volume " + volume.ToString("0.##"));
		}
	}

	public enum TextureFormat { RGBA32, DXT5 }

	public class Texture2D : Object
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }
		public byte[] bytes { get; private set; }

		/// <summary>Keeps the image; a PNG gives its size from its header.</summary>
		internal void LoadImage(byte[] data)
		{
			bytes = data;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
		}
	}
}
