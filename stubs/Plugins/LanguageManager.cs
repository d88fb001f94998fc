// Stand-in for the SmartLocalization plugin's language manager: the supported languages and the loaded one, as the
// game's settings, start-up and debug scripts use them. It lives on its own GameObject "LanguageManager", made on
// first use (or the one already in the scene), and can be kept over scene loads. The supported languages come from
// the game's data file Languages.txt beside the running assembly, one line a language: code<TAB>English name<TAB>
// native name, in the order listed; without the file only English is supported. The first listed is loaded until
// another is chosen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SmartLocalization {

	public class LanguageManager : MonoBehaviour {
		static LanguageManager instance;

		List<SmartCultureInfo> languages;
		SmartCultureInfo loaded;

		// Never null: the live manager, else the one in the scene, else a new one on its own GameObject.
		public static LanguageManager Instance {
			get {
				if (!IsLive(instance)) {
					instance = FindObjectsOfType<LanguageManager>().FirstOrDefault();
					if (instance == null) instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				}
				return instance;
			}
		}

		// Keeps the manager (and so the loaded language) over scene loads.
		public static void SetDontDestroyOnLoad() { DontDestroyOnLoad(Instance.gameObject); }

		// The supported languages in the data file's order (a copy: changing it changes nothing here).
		public List<SmartCultureInfo> GetSupportedLanguages() { return new List<SmartCultureInfo>(Languages); }

		// The loaded language; the first supported one until ChangeLanguage picks another.
		public SmartCultureInfo CurrentlyLoadedCulture {
			get { if (loaded == null) loaded = Languages[0]; return loaded; }
		}

		// Loads the language with that code; an unsupported code is logged and changes nothing.
		public void ChangeLanguage(string languageCode) {
			var culture = Find(languageCode);
			if (culture == null) { Debug.Log("LanguageManager: the language '" + languageCode + "' is not supported; '" + CurrentlyLoadedCulture.languageCode + "' stays loaded."); return; }
			loaded = culture;
		}

		public void ChangeLanguage(SmartCultureInfo cultureInfo) {
			ChangeLanguage(cultureInfo == null ? null : cultureInfo.languageCode);
		}

		// The device's UI language if it is supported (by its full name, e.g. "pt-BR", else its two-letter code), else null.
		public SmartCultureInfo GetDeviceCultureIfSupported() {
			CultureInfo device = CultureInfo.CurrentUICulture;
			return Find(device.Name) ?? Find(device.TwoLetterISOLanguageName);
		}

		void Awake() { if (!IsLive(instance)) instance = this; }

		void OnDestroy() { if (ReferenceEquals(instance, this)) instance = null; }

		SmartCultureInfo Find(string languageCode) {
			if (string.IsNullOrEmpty(languageCode)) return null;
			return Languages.FirstOrDefault(c => string.Equals(c.languageCode, languageCode, StringComparison.OrdinalIgnoreCase));
		}

		List<SmartCultureInfo> Languages { get { if (languages == null) languages = ReadLanguages(); return languages; } }

		static List<SmartCultureInfo> ReadLanguages() {
			var list = new List<SmartCultureInfo>();
			string path = Path.Combine(AppContext.BaseDirectory, "Languages.txt");
			if (File.Exists(path)) {
				foreach (string raw in File.ReadAllLines(path, Encoding.UTF8)) {
					string[] parts = raw.Trim('\r', '\n', '\uFEFF').Split('\t');
					if (parts.Length < 3 || parts[0].Trim().Length == 0) continue;
					string code = parts[0].Trim();
					if (list.Any(c => string.Equals(c.languageCode, code, StringComparison.OrdinalIgnoreCase))) continue;
					list.Add(new SmartCultureInfo(code, parts[1].Trim(), parts[2].Trim()));
				}
			}
			if (list.Count == 0) list.Add(new SmartCultureInfo("en", "English", "English"));
			return list;
		}

		// A manager left from an engine that the host has since reset is no longer in the running scene.
		static bool IsLive(LanguageManager manager) {
			return manager != null && Engine.AllObjects().Contains(manager.gameObject);
		}
	}
}
