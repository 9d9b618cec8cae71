// Stand-in for the engine's renderers. Nothing is drawn; a renderer holds whether it is shown and
// its materials. Reading material (or materials) first gives this renderer its own copy of the
// shared one, as the engine does, so changing it leaves other objects alone.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		[SerializeField] Material[] sharedMaterialList = new Material[0];
		bool ownsMaterials;

		public Material sharedMaterial {
			get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
			set {
				SetFirst(value);
				ownsMaterials = false;
			}
		}

		public Material material {
			get {
				OwnMaterials();
				return sharedMaterial;
			}
			set {
				SetFirst(value);
				ownsMaterials = true;
			}
		}

		public Material[] materials {
			get {
				OwnMaterials();
				return (Material[])sharedMaterialList.Clone();
			}
			set {
				sharedMaterialList = (Material[])value.Clone();
				ownsMaterials = true;
			}
		}

		void SetFirst(Material value) {
			if (sharedMaterialList.Length == 0)
				sharedMaterialList = new Material[1];
			sharedMaterialList[0] = value;
		}

		void OwnMaterials() {
			if (ownsMaterials)
				return;
			for (int i = 0; i < sharedMaterialList.Length; i++)
				if (sharedMaterialList[i] != null)
					sharedMaterialList[i] = new Material(sharedMaterialList[i]);
			ownsMaterials = true;
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
	}

	/// <summary>A line through positions, in world space or, without useWorldSpace, in the object's own space.</summary>
	public class LineRenderer : Renderer {
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	/// <summary>A trail behind a moving object; time is how long each part of it lasts, in seconds.</summary>
	public class TrailRenderer : Renderer {
		public float time = 5f;
	}
}
