// Stands in for the Chartboost SDK: no ad network is reached. Caching readies one ad of a kind for a
// location, showing uses it up, and a rewarded video then reports its reward.
using System;
using System.Collections.Generic;

namespace ChartboostSDK {

	public class CBLocation {
		public static readonly CBLocation MainMenu = new CBLocation("Main Menu");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost {
		/// <summary>The reward the ad network grants for a watched video.</summary>
		public static int reward = 100;
		static readonly HashSet<CBLocation> videos = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();

		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void cacheRewardedVideo(CBLocation location) { videos.Add(location); }
		public static void cacheInterstitial(CBLocation location) { interstitials.Add(location); }
		public static bool hasRewardedVideo(CBLocation location) { return videos.Contains(location); }
		public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location); }

		public static void showInterstitial(CBLocation location) {
			if (interstitials.Remove(location)) UnityEngine.Debug.Log("Interstitial shown");
		}

		public static void showRewardedVideo(CBLocation location) {
			if (videos.Remove(location) && didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, reward);
		}
	}
}
