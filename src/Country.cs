/// <summary>
/// The four countries by id, as Player.countryId holds them (1-based).
/// </summary>
public static class Country {
	public const byte BLUFOR = 1;
	public const byte OPFOR = 2;
	public const byte INDFOR = 3;
	public const byte REDFOR = 4;
}
