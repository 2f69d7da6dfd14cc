// Stand-in for the audio kit's AudioController: no sound is made. Every sound is taken as a clip
// one second long: Play marks it as playing for one second of frame time, or until Stop comes
// first. It tells the host of each Play.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	static Dictionary<string, float> playingUntil = new Dictionary<string, float>();

	public static event Action<string> Played;

	public static void Play(string name)
	{
		playingUntil[name] = Time.time + 1f;
		if (Played != null) Played(name);
	}

	public static void Stop(string name)
	{
		playingUntil.Remove(name);
	}

	internal static void Reset()
	{
		playingUntil.Clear();
	}

	public static bool IsPlaying(string name)
	{
		float until;
		return playingUntil.TryGetValue(name, out until) && Time.time < until;
	}
}
