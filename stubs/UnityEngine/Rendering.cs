// Stand-in for Unity's rendering, audio, particle and 2D physics components. Nothing is drawn or heard:
// textures and sprites are blank placeholders that keep their size, rect and bytes; audio sources and
// particle systems record that they play; a BoxCollider2D answers whether a world point lies inside it.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32, ARGB32, RGB24, DXT1, DXT5 }
	public enum SpriteMeshType { FullRect, Tight }

	public class Texture2D : Object
	{
		byte[] data;
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		/// <summary>Keeps the bytes; a PNG's header gives the new size, as Unity resizes to the image.</summary>
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return false;
			data = bytes;
			width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
			height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
			return true;
		}
		public byte[] EncodeToPNG() { return data ?? new byte[0]; }
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector2 size { get { return new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
		{
			return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "sprite" : texture.name };
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		Vector2 drawSize;
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size { get { return drawSize == Vector2.zero && sprite != null ? sprite.size : drawSize; } set { drawSize = value; } }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void PlayOneShot(AudioClip c) { }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;
		internal bool Contains(Vector3 world)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(offset);
			return Math.Abs(world.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(world.y - c.y) <= Math.Abs(size.y * s.y) / 2;
		}
	}
}
