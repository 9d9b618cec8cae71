/*
 * Chooses the background colors and intro materials for the master, the pupil and the enemy. A
 * single master index into colorWheel is persisted through PlayerStateManager. The pupil color is
 * the next wheel entry and the enemy color is four entries on, both wrapping around.
 * AdvanceToNextColor moves the master onto the enemy's slot unless zen mode is set. GetMaterial
 * picks a random matching entry from introImages and returns a new copy of its material.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/*
* Handles Backgrounds for Master Pupil (Player and Enemy)
*/

public class MasterPupilManager : SbAbstractManager {
	public Color[] colorWheel;
	public List<MasterPupilMaterial> introImages;
	
	private bool zenMode;
	
	/// <summary>
	/// -1 means the index has not yet been read from PlayerStateManager; the getter loads it on
	/// first use.
	/// </summary>
	private int _currentMasterColorIndex = -1;
	private int currentMasterColorIndex {
		get {
			if (_currentMasterColorIndex == -1) {
				_currentMasterColorIndex = PlayerStateManager.Get().currentMasterColorIndex;
			}
			
			// A stored value outside the wheel, including a still-negative one, is replaced by a
			// random slot. That pick stays only in the field until the setter writes an index
			// back.
			if (_currentMasterColorIndex < 0 || _currentMasterColorIndex >= colorWheel.Length) {
				_currentMasterColorIndex = UnityEngine.Random.Range(0, colorWheel.Length);
			}
			
			return _currentMasterColorIndex;
		}
		set {
			_currentMasterColorIndex = value;
			PlayerStateManager.Get().currentMasterColorIndex = _currentMasterColorIndex;
		}
	}
	
	private int currentPupilColorIndex {
		get {
			int pupilIndex = currentMasterColorIndex + 1;
			
			if (pupilIndex >= colorWheel.Length) {
				pupilIndex -= colorWheel.Length;
			}
			
			return pupilIndex;
		}
	}
	
	private int currentEnemyColorIndex {
		get {
			// The wrap is a single subtraction, so with seven colors and master 5 the enemy is 9 -
			// 7 = 2. The result stays in range only while the wheel has more than four colors.
			int enemyIndex = currentMasterColorIndex + 4;
			
			if (enemyIndex >= colorWheel.Length) {
				enemyIndex -= colorWheel.Length;
			}
			
			return enemyIndex;
		}
	}
	
	void Awake () {
		// needs to be odd for four steps between master and noob
		if (colorWheel.Length % 2 == 0) {
			Debug.LogError("Color Wheel needs an odd number of colors to work!");
		}
	}
	
	public static MasterPupilManager Get () {
		return SbManagerProvider.Get<MasterPupilManager>();
	}
	
	public void SetZenMode (bool zenMode) {
		this.zenMode = zenMode;
	}
	
	public void AdvanceToNextColor () {
		if (zenMode) {
			return;
		}
		
		// On a seven-color wheel, master 2 moves to 6, then 3, then 0.
		currentMasterColorIndex = currentEnemyColorIndex;
	}
	
	public Color GetMasterColor () {
		return colorWheel[currentMasterColorIndex];
	}
	
	public Color GetPupilColor () {
		return colorWheel[currentPupilColorIndex];
	}
	
	public Color GetEnemyColor () {
		return colorWheel[currentEnemyColorIndex];
	}

	public Color GetEnemyColorVariation (int enemyHP) {

		Color baseColor = GetEnemyColor();
		// HP is clamped to 1..6, so intensity runs from 0 to 5/9, and higher HP darkens the color
		// more. Each channel becomes base × (1 + jitter − intensity) with jitter in ±0.1; for
		// example, HP 4 and red 0.9 give about 0.6 ± 0.09. Alpha stays at 1 from the
		// three-argument constructor.
		if (enemyHP < 1) {
			enemyHP = 1;
		} else if (enemyHP > 6) {
			enemyHP = 6;
		}
		float intensity = (enemyHP - 1f) / 9f;

		Color variationColor = new Color(
			baseColor.r + baseColor.r * UnityEngine.Random.Range(-0.1f, 0.1f) - baseColor.r * intensity,
			baseColor.g + baseColor.g * UnityEngine.Random.Range(-0.1f, 0.1f) - baseColor.g * intensity,
			baseColor.b + baseColor.b * UnityEngine.Random.Range(-0.1f, 0.1f) - baseColor.b * intensity
			);
		
		return variationColor;
	}
	
	public Material GetMasterMaterial () {
		return GetMaterial(MasterPupilType.Master, GenderManager.Get().GetMentorGender());
	}
	
	public Material GetPupilMaterial () {
		return GetMaterial(MasterPupilType.Pupil, GenderManager.Get().GetPlayerGender());
	}
	
	private Material GetMaterial (MasterPupilType type, GenderManager.Gender gender) {
		// Candidates must match type, gender and the current zen mode flag. If none match, the
		// gender filter is dropped and a warning is logged.
		List<MasterPupilMaterial> materials = introImages.FindAll(mat => { return mat.type == type && mat.gender == gender && mat.forZenMode == zenMode; } );
		
		// basically try hard not to break everything
		if (materials.Count == 0) {
			Debug.LogWarning("MasterPupilManager: Haven't found " + type + " material, trying other gender");
			materials = introImages.FindAll(mat => { return mat.type == type && mat.forZenMode == zenMode; } );
		}
		
		if (materials.Count > 0) {
			// Instantiate returns a new Material on each call, so callers get their own copy. Null
			// comes back only when no entry of this type exists for the current zen mode.
			return (Material)Instantiate(materials[UnityEngine.Random.Range(0, materials.Count)].image);
		} else {
			Debug.LogError("MasterPupilManager: Couldn't find " + type + " material. Check settings!");
			return null;
		}
	}
}

[System.Serializable]
public class MasterPupilMaterial {
	public Material image;
	public MasterPupilType type;
	public GenderManager.Gender gender;
	public bool forZenMode;
}

public enum MasterPupilType {
	Master, Pupil
}
