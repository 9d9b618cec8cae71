using UnityEngine;
using System;

/* This manager is used so that the player isn't always playing the same character. */
public class GenderManager : SbAbstractManager {


	public enum Gender {
		Male, Female
	}
	
	Gender playerGender;
	Gender mentorGender;

	public static GenderManager Get() {
		return SbManagerProvider.Get<GenderManager>();
	}

	public void ResetPlayerGender() {
		Array values = Enum.GetValues(typeof(Gender));

		playerGender = (Gender) values.GetValue(UnityEngine.Random.Range(0,values.Length));
		mentorGender = (Gender) values.GetValue(UnityEngine.Random.Range(0,values.Length));
	}

	public Gender GetPlayerGender() {
		return playerGender;
	}

	public Gender GetMentorGender() {
		return mentorGender;
	}
}
