using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands the GameSceneController the touchlet anchor and movelet prefabs it spawns.
/// </summary>
public class TouchletSelector : MonoBehaviour {

	public List<TouchletAnchor> touchletAnchors = new List<TouchletAnchor>();
	public List<Movelet> movelets = new List<Movelet>();

	public List<TouchletAnchor> GetTouchletAnchors() {
		return touchletAnchors;
	}

	public List<Movelet> GetMovelets() {
		return movelets;
	}
}
