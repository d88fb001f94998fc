// Stand-in for Unity's LayerMask (UnityEngine), for running the game's scripts headless on .NET.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public struct LayerMask {
		int mask;

		public int value { get { return mask; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }

		// The layer table: Unity's built-in layers, plus the game's own from Layers.txt ("index name" a line)
		// beside the running assembly.
		static string[] names;
		static string[] Names {
			get {
				if (names != null) return names;
				string[] n = new string[32];
				n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
				string path = Path.Combine(AppContext.BaseDirectory, "Layers.txt");
				if (File.Exists(path)) {
					foreach (string raw in File.ReadAllLines(path)) {
						string line = raw.Trim();
						int space = line.IndexOf(' ');
						int index;
						if (space < 0 || !int.TryParse(line.Substring(0, space), out index) || index < 0 || index > 31) continue;
						n[index] = line.Substring(space + 1).Trim();
					}
				}
				return names = n;
			}
		}

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
	}
}
