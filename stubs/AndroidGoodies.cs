// Stand-in for the Android plug-in's GPS (DeadMosquito.AndroidGoodies.AGGPS). There is no
// device: the host sets the current fix, and it is delivered every minTimeMs of frame time.
using System;
using UnityEngine;

namespace DeadMosquito.AndroidGoodies
{
	public static class AGGPS
	{
		public class Location
		{
			public double Latitude;
			public double Longitude;
			public float Speed;
		}

		// The host's current fix; null when there is none.
		public static Location Fix;

		public static void RequestLocationUpdates(long minTimeMs, float minDistance, Action<Location> onLocation)
		{
			float waited = 0;
			Engine.Ticked += dt =>
			{
				waited += dt * 1000f;
				if (waited < minTimeMs) return;
				waited = 0;
				if (Fix != null) onLocation(Fix);
			};
		}
	}
}
