/// <summary>
/// Lists the two selectable languages: JP first, then EN.
/// </summary>
public enum Language
{
	JP,
	EN,
}
