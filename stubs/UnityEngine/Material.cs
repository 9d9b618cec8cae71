// Stand-in for the engine's Material: a placeholder shader with a colour "_Color" (white at first)
// and a texture "_MainTex" whose offset can be set. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

		public Material() {
			colors["_Color"] = Color.white;
			textureOffsets["_MainTex"] = Vector2.zero;
		}

		/// <summary>A copy of source with its own property values.</summary>
		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public bool HasProperty(string propertyName) {
			return colors.ContainsKey(propertyName) || textureOffsets.ContainsKey(propertyName);
		}

		/// <summary>The colour property's value; clear black if the shader has no such colour.</summary>
		public Color GetColor(string propertyName) {
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

		public void SetTextureOffset(string propertyName, Vector2 offset) { textureOffsets[propertyName] = offset; }
	}
}
