/// <summary>
/// The game's languages. Each name is also the folder of that language's strings and fonts under
/// Resources, and the value indexes the per-language price rows (en 0, zh_Hans 1).
/// </summary>
public enum LanguageType {
	en,
	zh_Hans,
	zh_Hant,
	ko,
	ru,
	de,
	it,
	pt,
	ja
}
