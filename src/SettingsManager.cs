/*
 * Resolves which store and game service the build targets. An Unknown value set in the inspector
 * is filled in from the runtime platform on first read. iOS maps to the App Store and Game Center,
 * and Android maps to Google Play and its game services; any other platform stays Unknown.
 */
using UnityEngine;

public class SettingsManager : SbAbstractManager {
	public enum GameService {
		Unknown = 0,
		None,
		GooglePlayGameServices,
		GameCenter,
		AmazonGameCircle
	}
	
	public enum Market {
		Unknown = 0,
		None,
		AppleAppStore,
		GooglePlay,
		SamsungApps,
		AmazonApps,
		Mobiroo
	}
	
	public Market currentMarket;
	public GameService currentGameService;
	
	public static SettingsManager Get () {
		return SbManagerProvider.Get<SettingsManager>();
	}
	
	public Market CurrentMarket {
		get {
			// The result is written back to the field, so later reads skip the platform check.
			if (currentMarket == Market.Unknown) {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					currentMarket = Market.AppleAppStore;
				} else if (Application.platform == RuntimePlatform.Android) {
					currentMarket = Market.GooglePlay;
				}
			}
			
			return currentMarket;
		}
	}
	
	public GameService CurrentGameService {
		get {
			if (currentGameService == GameService.Unknown) {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					currentGameService = GameService.GameCenter;
				} else if (Application.platform == RuntimePlatform.Android) {
					currentGameService = GameService.GooglePlayGameServices;
				}
			}
			
			return currentGameService;
		}
	}
}
