// Stand-in for the engine's TextMesh: a line of text shown in the world. Nothing is drawn; the
// start reads text to show the screen.
namespace UnityEngine {
	public class TextMesh : Component {
		public string text = "";
	}
}
