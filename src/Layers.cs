/// <summary>
/// The project's layers, as InputManager.additionalClickLayers names them; shifted as a layer number.
/// </summary>
public enum Layers {
	Default = 0,
	UI = 8
}
