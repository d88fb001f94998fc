// Stand-in for Unity's rendering types (Renderer, TrailRenderer, LineRenderer, Material, Shader, Mesh, MeshFilter, Texture, Texture2D,
// RenderTexture, GUITexture, CanvasGroup, RectTransform), for running the game's scripts headless on .NET.
// Nothing is drawn: these hold the values the scripts set so that they can be read back. Texture2D writes and reads real PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {

	public class Renderer : Component {
		internal bool isEnabled = true;
		internal Material[] mats = new Material[0];

		// A new renderer shows a blank placeholder material until the host gives it another.
		internal Renderer() { mats = new[] { Material.Make("Default-Material") }; }

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			internal set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material[] sharedMaterials {
			get { return (Material[])mats.Clone(); }
			internal set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The renderer's own copy of its material, made on first access (Unity's instancing); a material assigned here that no renderer owns yet becomes this one's.
		public Material material {
			get { return Instance(0); }
			set { sharedMaterial = value; if (value != null && !value.asset && value.instanceOwner == null) value.instanceOwner = this; }
		}
		public Material[] materials {
			get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
			internal set { mats = value == null ? new Material[0] : (Material[])value.Clone(); foreach (var m in mats) if (m != null && !m.asset && m.instanceOwner == null) m.instanceOwner = this; }
		}

		Material Instance(int i) {
			if (i >= mats.Length || mats[i] == null) return null;
			var m = mats[i];
			if (ReferenceEquals(m.instanceOwner, this)) return m;
			var copy = new Material(m) { name = m.name + " (Instance)" };
			copy.instanceOwner = this;
			return mats[i] = copy;
		}
	}

	public sealed class TrailRenderer : Renderer {
		internal float trailTime = 5f, start = 1f;
		internal TrailRenderer() { }
		public float time { get { return trailTime; } set { trailTime = value; } }
		public float startWidth { get { return start; } set { start = value; } }
		/// <summary>
		/// The setter discards the value and there is no getter, unlike Unity, where endWidth is
		/// stored and can be read back.
		/// </summary>
		public float endWidth { set { } }
	}

	public sealed class LineRenderer : Renderer {
		internal float startWidth = 1f;
		internal Vector3[] positions = new Vector3[0];
		internal LineRenderer() { }
		/// <summary>
		/// The end width is ignored and only the start width is kept, unlike Unity, which applies
		/// both widths to the line.
		/// </summary>
		public void SetWidth(float start, float end) { startWidth = start; }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Material : Object {
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		internal int queue = 2000;
		internal Renderer instanceOwner;   // the renderer whose own copy this is
		internal bool asset;               // made by the host (a material asset), never claimed by a renderer

		public Material(Material source) {
			name = source.name; queue = source.queue;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors); textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}
		internal Material(string name) { this.name = name; }
		internal static Material Make(string name, Color? color = null) {
			var m = new Material(name) { asset = true };
			if (color.HasValue) m.color = color.Value;
			return m;
		}

		// Unset properties read as Unity's defaults for a property the shader lacks: clear colour, 0, zero vector, no texture.
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetInt(string propertyName, int value) { floats[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		internal Vector4 GetVector(string propertyName) { Vector4 v; return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		internal Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		internal Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
		public int renderQueue { internal get { return queue; } set { queue = value; } }
	}

	public sealed class Shader : Object {
		internal static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
		internal static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
		internal Shader() { }

		public static void SetGlobalFloat(string propertyName, float value) { globalFloats[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { globalVectors[propertyName] = vec; }
		internal static float GetGlobalFloat(string propertyName) { float f; return globalFloats.TryGetValue(propertyName, out f) ? f : 0f; }
		internal static Vector4 GetGlobalVector(string propertyName) { Vector4 v; return globalVectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }

		// Called by HeadlessHost.Reset: clears the global table and the other static render state.
		internal static void Reset() { globalFloats.Clear(); globalVectors.Clear(); RenderTexture.current = null; }
	}

	public sealed class Mesh : Object {
		internal Vector3[] verts = new Vector3[0];
		internal Color[] cols = new Color[0];
		internal MeshFilter instanceOwner;

		internal Mesh() { }
		internal static Mesh Make(string name, Vector3[] vertices, Color[] colors = null) {
			var m = new Mesh { name = name, verts = (Vector3[])vertices.Clone() };
			if (colors != null) m.cols = (Color[])colors.Clone();
			return m;
		}
		internal Mesh Copy(string newName) { return new Mesh { name = newName, verts = (Vector3[])verts.Clone(), cols = (Color[])cols.Clone() }; }

		// Like Unity, the getters return copies; a colour array must be empty or match the vertex count.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } }
		public Color[] colors {
			get { return (Color[])cols.Clone(); }
			set {
				if (value != null && value.Length != 0 && value.Length != verts.Length) { Debug.LogError("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array."); return; }
				cols = value == null ? new Color[0] : (Color[])value.Clone();
			}
		}
	}

	public sealed class MeshFilter : Component {
		internal Mesh shared;
		internal MeshFilter() { }
		internal Mesh sharedMesh { set { shared = value; } }

		// This filter's own copy of the mesh, made on first access.
		public Mesh mesh {
			get {
				if (shared == null) shared = new Mesh { name = "", instanceOwner = this };
				else if (!ReferenceEquals(shared.instanceOwner, this)) { var copy = shared.Copy(shared.name + " Instance"); copy.instanceOwner = this; shared = copy; }
				return shared;
			}
		}
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object {
		internal int w, h;
		internal Texture() { }
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public sealed class RenderTexture : Texture {
		internal static RenderTexture current;
		internal Color[] pixels;

		public RenderTexture(int width, int height, int depth) { w = width; h = height; name = ""; }
		public static RenderTexture active { set { current = value; } }
		/// <summary>
		/// The value is discarded, unlike Unity, where antiAliasing is stored and sets the
		/// texture's multisample count.
		/// </summary>
		public int antiAliasing { set { } }
		// Nothing renders into it: its pixels stay blank (clear) unless the stand-in writes them.
		internal Color[] Pixels { get { return pixels ?? (pixels = new Color[w * h]); } }
	}

	public sealed class Texture2D : Texture {
		internal Color[] pixels;   // row by row from the bottom-left corner, as Unity counts them
		internal bool alpha;
		static Texture2D white;

		/// <summary>
		/// The mipmap argument is ignored and no mip chain is made, unlike Unity, which creates mip
		/// levels when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Init(width, height, format != TextureFormat.RGB24); }
		internal Texture2D(int width, int height) { Init(width, height, true); }
		void Init(int width, int height, bool hasAlpha) {
			name = ""; w = Math.Max(1, width); h = Math.Max(1, height); alpha = hasAlpha;
			pixels = new Color[w * h];
			if (!alpha) for (int i = 0; i < pixels.Length; i++) pixels[i].a = 1f;
		}

		public static Texture2D whiteTexture {
			get {
				if (white == null) { white = new Texture2D(4, 4) { name = "UnityWhite" }; for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white; }
				return white;
			}
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, unlike Unity, which clamps
		/// or repeats them by the texture's wrap mode.
		/// </summary>
		internal Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
		internal void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = Stored(c); }
		Color Stored(Color c) { if (!alpha) c.a = 1f; return c; }

		// Copies a rectangle of the active RenderTexture (the screen when none is active: blank) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY) {
			var rt = RenderTexture.current;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			int sx = (int)source.x, sy = (int)source.y, rw = (int)source.width, rh = (int)source.height;
			for (int y = 0; y < rh; y++)
				for (int x = 0; x < rw; x++) {
					int px = sx + x, py = sy + y;
					if (px < 0 || py < 0 || px >= sw || py >= sh) continue;
					Color c = rt != null ? rt.Pixels[py * sw + px] : Color.black;
					SetPixel(destX + x, destY + y, c);
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(w, h, alpha, pixels); }

		// Replaces the size and pixels with those of a PNG; false (and no change) if the data is not a PNG the stand-in reads.
		public bool LoadImage(byte[] data) {
			int width, height; bool hasAlpha; Color[] read;
			if (!Png.Decode(data, out width, out height, out hasAlpha, out read)) return false;
			w = width; h = height; pixels = read;
			alpha = alpha || hasAlpha;
			return true;
		}
	}

	// A minimal PNG codec for what its encoder writes: 8-bit RGB and RGBA images, non-interlaced, row filter 0.
	internal static class Png {
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] crcTable;

		static uint Crc(byte[] data, int offset, int count, uint crc = 0xFFFFFFFFu) {
			if (crcTable == null) {
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				crcTable = t;
			}
			for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static void WriteUInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		static void Chunk(Stream s, string type, byte[] data) {
			WriteUInt(s, (uint)data.Length);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			WriteUInt(s, Crc(td, 0, td.Length) ^ 0xFFFFFFFFu);
		}

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		internal static byte[] Encode(int width, int height, bool alpha, Color[] pixels) {
			int channels = alpha ? 4 : 3, stride = width * channels + 1;
			var raw = new byte[stride * height];
			for (int row = 0; row < height; row++) {
				int y = height - 1 - row, o = row * stride;
				raw[o++] = 0;
				for (int x = 0; x < width; x++) {
					Color c = pixels[y * width + x];
					raw[o++] = ToByte(c.r); raw[o++] = ToByte(c.g); raw[o++] = ToByte(c.b);
					if (alpha) raw[o++] = ToByte(c.a);
				}
			}
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

			var ihdr = new MemoryStream();
			WriteUInt(ihdr, (uint)width); WriteUInt(ihdr, (uint)height);
			ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);

			var png = new MemoryStream();
			png.Write(Signature, 0, Signature.Length);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static uint ReadUInt(byte[] d, int o) { return (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]); }

		internal static bool Decode(byte[] data, out int width, out int height, out bool alpha, out Color[] pixels) {
			width = height = 0; alpha = false; pixels = null;
			if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(Signature)) return false;
			int depth = 0, colorType = -1, interlace = 0;
			var idat = new MemoryStream();
			int pos = 8;
			try {
				while (pos + 8 <= data.Length) {
					int len = (int)ReadUInt(data, pos);
					string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
					int d = pos + 8;
					if (len < 0 || d + len > data.Length) return false;
					if (type == "IHDR") {
						width = (int)ReadUInt(data, d); height = (int)ReadUInt(data, d + 4);
						depth = data[d + 8]; colorType = data[d + 9]; interlace = data[d + 12];
					} else if (type == "IDAT") idat.Write(data, d, len);
					else if (type == "IEND") break;
					pos = d + len + 4;
				}
				if (width <= 0 || height <= 0 || depth != 8 || interlace != 0 || (colorType != 2 && colorType != 6)) return false;
				int channels = colorType == 6 ? 4 : 3;
				int stride = width * channels;
				var raw = new byte[(stride + 1) * height];
				idat.Position = 0;
				using (var z = new ZLibStream(idat, CompressionMode.Decompress)) {
					int read = 0, n;
					while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
					if (read < raw.Length) return false;
				}
				pixels = new Color[width * height];
				alpha = colorType == 6;
				for (int row = 0; row < height; row++) {
					int o = row * (stride + 1);
					if (raw[o] != 0) return false;
					int y = height - 1 - row;
					for (int px = 0; px < width; px++) {
						int i = o + 1 + px * channels;
						pixels[y * width + px] = new Color(raw[i] / 255f, raw[i + 1] / 255f, raw[i + 2] / 255f, alpha ? raw[i + 3] / 255f : 1f);
					}
				}
				return true;
			} catch (InvalidDataException) { return false; }
		}
	}

	public sealed class GUITexture : Behaviour {
		internal Color tint = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		internal GUITexture() { }
		public Color color { get { return tint; } set { tint = value; } }
	}

	public sealed class CanvasGroup : Component {
		internal float groupAlpha = 1f;
		internal CanvasGroup() { }
		public float alpha { internal get { return groupAlpha; } set { groupAlpha = Mathf.Clamp01(value); } }
	}

	public sealed class RectTransform : Transform {
		internal RectTransform() { }

		// UI objects have a RectTransform in place of their Transform; one built with a plain Transform gets it swapped in, keeping pose, parent and children.
		internal static RectTransform Ensure(GameObject go) {
			var old = go.transform;
			if (old is RectTransform) return (RectTransform)old;
			var rt = new RectTransform { owner = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl, parentTransform = old.parentTransform, children = old.children };
			foreach (var c in rt.children) c.parentTransform = rt;
			if (old.parentTransform != null) { int i = old.parentTransform.children.IndexOf(old); if (i >= 0) old.parentTransform.children[i] = rt; }
			go.components[0] = rt;
			old.children = new List<Transform>(); old.parentTransform = null;
			return rt;
		}
	}
}

namespace UnityEngine.Rendering {
	// Unity's namespace of rendering enums; the game names the namespace (a using directive) but none of its types.
	internal enum ShadowCastingMode { }
}
