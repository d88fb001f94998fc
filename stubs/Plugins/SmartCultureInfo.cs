// Stand-in for the SmartLocalization plugin's culture record: one language the game supports, as the game's
// settings and debug menus read it (its code, English name and native name).
namespace SmartLocalization {

	public class SmartCultureInfo {
		public string languageCode;
		public string englishName;
		public string nativeName;

		public SmartCultureInfo(string languageCode, string englishName, string nativeName) {
			this.languageCode = languageCode;
			this.englishName = englishName;
			this.nativeName = nativeName;
		}
	}
}
