// Stand-in for the audio kit's AudioController: no sound is made. It keeps which sounds are
// playing, and tells the host of each Play.
using System;
using System.Collections.Generic;

public static class AudioController
{
	static HashSet<string> playing = new HashSet<string>();

	public static event Action<string> Played;

	public static void Play(string name)
	{
		playing.Add(name);
		if (Played != null) Played(name);
	}

	public static void Stop(string name)
	{
		playing.Remove(name);
	}

	internal static void Reset()
	{
		playing.Clear();
	}

	public static bool IsPlaying(string name)
	{
		return playing.Contains(name);
	}
}
