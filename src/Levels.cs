/// <summary>
/// Collects the scene names for the menu, game and zen scenes as constants.
/// </summary>
public abstract class Levels {
	public const string MENU = "MenuScene";
	public const string GAME = "GameScene";
	public const string ZEN = "ZenScene";
}
