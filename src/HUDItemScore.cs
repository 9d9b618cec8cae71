/*
 * Shows a floating score at a local position, tinted by its rating, and pools copies of itself so
 * several scores can show at once. When this object is already visible, the call goes to an
 * inactive copy or to a newly instantiated one under the same parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDItemScore : MonoBehaviour
{
	[System.Serializable]
	public class RatingMap{
		public PointManager.Rating rating;
		public Color color;
	}

	public List<RatingMap> ratingMap = new List<RatingMap>(); 
	private TextMesh scoreMesh;
	private ColorTransition colorTransition;
	private List<HUDItemScore> otherInstances = new List<HUDItemScore>();
	private Dictionary<PointManager.Rating, Color> _ratingMap = new Dictionary<PointManager.Rating, Color> ();

	private void Init(){
		if(scoreMesh == null){
			scoreMesh = GetComponent<TextMesh>();
		}
		if(colorTransition == null){
			colorTransition = GetComponent<ColorTransition>();
		}
		// Builds the lookup once from the inspector list; a rating listed twice makes
		// Dictionary.Add throw.
		if(_ratingMap.Count == 0){
			foreach(RatingMap rm in ratingMap){
				_ratingMap.Add(rm.rating, rm.color);		
			}
		}
	}

	public void ShowScore(int scored, Vector3 position, PointManager.Rating rating){
		Init ();
		if(gameObject.activeSelf){
			foreach(HUDItemScore hud in otherInstances){
				if(!hud.gameObject.activeSelf){
					hud.ShowScore(scored, position, rating);
					return;
				}
			}
			// The clone starts inactive, so its own ShowScore call takes the display path below.
			HUDItemScore newItem = Instantiate(this) as HUDItemScore;
			newItem.gameObject.SetActive(false);
			newItem.gameObject.transform.parent = transform.parent;
			newItem.gameObject.transform.localRotation = Quaternion.identity;
			otherInstances.Add(newItem);
			newItem.ShowScore (scored, position, rating);
			return;
		}

		gameObject.transform.localPosition = position;
		scoreMesh.text = scored.ToString("N0");
		if(_ratingMap.ContainsKey(rating)){
			Color endColor = _ratingMap[rating];
			// Fades from a fully transparent copy of the rating colour to the opaque colour;
			// unlisted ratings keep the previous colours.
			colorTransition.colorA = new Color(endColor.r, endColor.g, endColor.b, 0.0f);
			colorTransition.colorB = endColor;
		}
		gameObject.SetActive(true);
	}
}
