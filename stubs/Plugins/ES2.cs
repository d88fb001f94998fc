// Stand-in for the ES2 save-file plugin: the calls the game's scripts make (Exists, Save, Load, LoadArray, Delete),
// keeping tagged values in plain text files under Application.persistentDataPath, so that a save survives a restart.
//
// A path is "File.txt" (the whole file) or "File.txt?tag=Key" (one value in it). A file holds one line per tag:
//     key<TAB>type<TAB>value
// with type one of bool, int, float, string, Vector2, Vector3, bool[] (what the game saves) and the value written
// invariantly: bool as true/false, int and float as invariant numbers (floats round-trip), vectors as x,y[,z],
// bool[] as true,false,... (empty for no elements). Keys and strings are escaped: \\ \t \n \r, and \N alone is null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ES2Types {
	// The game's files import this namespace; a namespace only exists while it holds a type.
	internal static class ES2TypesNamespace { }
}

public static class ES2 {

	// Whether the file exists, or (with a tag) whether that tag was saved in it.
	public static bool Exists(string path) {
		string file, tag;
		Parse(path, false, out file, out tag);
		if (!File.Exists(file)) return false;
		return tag == null || Read(file).Any(e => e.key == tag);
	}

	// Adds the value under the path's tag, or overwrites the tag's earlier value; the file is made if needed.
	public static void Save<T>(T param, string path) { Store(typeof(T), param, path); }
	public static void Save<T>(T[] param, string path) { Store(typeof(T[]), param, path); }

	// The value saved under the path's tag; throws if the file or the tag is missing or holds another type.
	public static T Load<T>(string path) { return (T)Fetch(typeof(T), path); }
	public static T[] LoadArray<T>(string path) { return (T[])Fetch(typeof(T[]), path); }

	// Removes the whole file (or, with a tag, only that tag). Nothing happens if it is not there.
	public static void Delete(string path) {
		string file, tag;
		Parse(path, false, out file, out tag);
		if (!File.Exists(file)) return;
		if (tag == null) { File.Delete(file); return; }
		var entries = Read(file);
		if (entries.RemoveAll(e => e.key == tag) > 0) Write(file, entries);
	}

	// ---- the file ----

	class Entry { internal string key, type, value; }

	static void Store(Type type, object value, string path) {
		string file, tag;
		Parse(path, true, out file, out tag);
		var codec = CodecFor(type, path);
		var entries = File.Exists(file) ? Read(file) : new List<Entry>();
		var entry = entries.FirstOrDefault(e => e.key == tag);
		if (entry == null) { entry = new Entry { key = tag }; entries.Add(entry); }
		entry.type = codec.name;
		entry.value = value == null ? Null : codec.encode(value);
		Write(file, entries);
	}

	static object Fetch(Type type, string path) {
		string file, tag;
		Parse(path, true, out file, out tag);
		var codec = CodecFor(type, path);
		if (!File.Exists(file)) throw new FileNotFoundException("ES2: cannot load '" + path + "': the file '" + file + "' does not exist.", file);
		var entry = Read(file).FirstOrDefault(e => e.key == tag);
		if (entry == null) throw new KeyNotFoundException("ES2: cannot load '" + path + "': no tag '" + tag + "' was saved in that file.");
		if (entry.type != codec.name)
			throw new InvalidCastException("ES2: cannot load '" + path + "' as " + codec.name + ": it was saved as " + entry.type + ".");
		if (entry.value == Null) return null;
		try { return codec.decode(entry.value); }
		catch (FormatException e) { throw new InvalidDataException("ES2: the value of '" + path + "' is not a valid " + codec.name + ": '" + entry.value + "'.", e); }
	}

	// "File.txt?tag=Key": the file under persistentDataPath, and the tag (null when there is none).
	static void Parse(string path, bool needTag, out string file, out string tag) {
		if (string.IsNullOrEmpty(path)) throw new ArgumentException("ES2: the path is empty.", "path");
		int q = path.IndexOf('?');
		string name = q < 0 ? path : path.Substring(0, q);
		tag = null;
		if (q >= 0) {
			string query = path.Substring(q + 1);
			if (!query.StartsWith("tag=", StringComparison.Ordinal) || query.Length == 4)
				throw new ArgumentException("ES2: the path '" + path + "' must be \"File?tag=Key\".", "path");
			tag = query.Substring(4);
		}
		if (name.Length == 0) throw new ArgumentException("ES2: the path '" + path + "' names no file.", "path");
		if (needTag && tag == null) throw new ArgumentException("ES2: the path '" + path + "' needs a tag (\"File?tag=Key\") to save or load a value.", "path");
		file = Path.Combine(Application.persistentDataPath, name);
	}

	static List<Entry> Read(string file) {
		var entries = new List<Entry>();
		string[] lines = File.ReadAllText(file, Encoding.UTF8).Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0) continue;
			string[] parts = line.Split(new[] { '\t' }, 3);
			if (parts.Length != 3) throw new InvalidDataException("ES2: line " + (i + 1) + " of '" + file + "' is not key<TAB>type<TAB>value.");
			string key = Unescape(parts[0]);
			entries.RemoveAll(e => e.key == key);
			entries.Add(new Entry { key = key, type = parts[1], value = parts[2] });
		}
		return entries;
	}

	static void Write(string file, List<Entry> entries) {
		var text = new StringBuilder();
		foreach (var e in entries) text.Append(Escape(e.key)).Append('\t').Append(e.type).Append('\t').Append(e.value).Append('\n');
		string dir = Path.GetDirectoryName(file);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		File.WriteAllText(file, text.ToString(), new UTF8Encoding(false));
	}

	// ---- the values ----

	const string Null = "\\N";
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	class Codec {
		internal string name;
		internal Func<object, string> encode;
		internal Func<string, object> decode;
	}

	static readonly Dictionary<Type, Codec> codecs = new Dictionary<Type, Codec> {
		{ typeof(bool), new Codec { name = "bool", encode = v => Bool((bool)v), decode = s => bool.Parse(s) } },
		{ typeof(int), new Codec { name = "int", encode = v => ((int)v).ToString(Inv), decode = s => int.Parse(s, NumberStyles.Integer, Inv) } },
		{ typeof(float), new Codec { name = "float", encode = v => Float((float)v), decode = s => Float(s) } },
		{ typeof(string), new Codec { name = "string", encode = v => Escape((string)v), decode = s => Unescape(s) } },
		{ typeof(Vector2), new Codec { name = "Vector2", encode = v => { var p = (Vector2)v; return Float(p.x) + "," + Float(p.y); },
			decode = s => { float[] f = Floats(s, 2); return new Vector2(f[0], f[1]); } } },
		{ typeof(Vector3), new Codec { name = "Vector3", encode = v => { var p = (Vector3)v; return Float(p.x) + "," + Float(p.y) + "," + Float(p.z); },
			decode = s => { float[] f = Floats(s, 3); return new Vector3(f[0], f[1], f[2]); } } },
		{ typeof(bool[]), new Codec { name = "bool[]", encode = v => string.Join(",", ((bool[])v).Select(Bool)),
			decode = s => s.Length == 0 ? new bool[0] : s.Split(',').Select(bool.Parse).ToArray() } },
	};

	static Codec CodecFor(Type type, string path) {
		Codec codec;
		if (codecs.TryGetValue(type, out codec)) return codec;
		throw new NotSupportedException("ES2: '" + path + "': values of type " + type.Name + " are not supported (only " +
			string.Join(", ", codecs.Values.Select(c => c.name)) + ").");
	}

	static string Bool(bool b) { return b ? "true" : "false"; }
	static string Float(float f) { return f.ToString("R", Inv); }
	static float Float(string s) { return float.Parse(s, NumberStyles.Float, Inv); }
	static float[] Floats(string s, int count) {
		string[] parts = s.Split(',');
		if (parts.Length != count) throw new FormatException("expected " + count + " numbers");
		return parts.Select(Float).ToArray();
	}

	static string Escape(string s) {
		var b = new StringBuilder(s.Length);
		foreach (char c in s) {
			switch (c) {
				case '\\': b.Append("\\\\"); break;
				case '\t': b.Append("\\t"); break;
				case '\n': b.Append("\\n"); break;
				case '\r': b.Append("\\r"); break;
				default: b.Append(c); break;
			}
		}
		return b.ToString();
	}

	static string Unescape(string s) {
		if (s.IndexOf('\\') < 0) return s;
		var b = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c != '\\' || i + 1 >= s.Length) { b.Append(c); continue; }
			char n = s[++i];
			switch (n) {
				case 't': b.Append('\t'); break;
				case 'n': b.Append('\n'); break;
				case 'r': b.Append('\r'); break;
				default: b.Append(n); break;
			}
		}
		return b.ToString();
	}
}
