using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using DeadMosquito.AndroidGoodies;
using Newtonsoft.Json;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a new data folder, its own server stand-in and the example's scene, run with the host's frames.
public abstract class AppTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
	protected readonly string Server;
	protected coreLogic Core;
	protected readonly List<string> Sounds = new List<string>();
	static readonly HttpClient http = new HttpClient();

	protected AppTest()
	{
		Engine.Reset();
		AGGPS.Fix = null;
		BluetoothLEHardwareInterface.BeaconRSSI = null;
		MediaLibrary.PickedFile = null;
		Directory.CreateDirectory(DataDir);
		Application.persistentDataPath = DataDir;
		Server = GameServer.Start("http://127.0.0.1:0", DataDir);
		serverObjects.SERVERADDRESS = Server + "/api/";
		AudioController.Played += Sounds.Add;
	}

	public void Dispose()
	{
		AudioController.Played -= Sounds.Add;
		Directory.Delete(DataDir, true);
	}

	protected void StartApp()
	{
		Core = Scene.Build().GetComponent<coreLogic>();
		Settle();
	}

	// Frames as the host runs them after a command; an exception the app threw fails the test.
	protected void Settle()
	{
		Program.Settle();
		Assert.Empty(Engine.Errors);
	}

	protected void Tap(string target, string args = "")
	{
		int dot = target.IndexOf('.');
		Program.Tap(target.Substring(0, dot), target.Substring(dot + 1), args);
		Settle();
	}

	protected void Enter(string field, string text)
	{
		Program.Enter(field, text);
	}

	protected void Click(string name, int n = 0)
	{
		Program.Click(name, n);
		Settle();
	}

	// A direct call to the server stand-in, as another phone would make it.
	protected baseReturnPlayerObject Post(params string[] fields)
	{
		List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
		for (int i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		string reply = http.PostAsync(serverObjects.SERVERADDRESS + "index.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
		return JsonConvert.DeserializeObject<baseReturnPlayerObject>(reply);
	}

	protected playerObject NewUser(string email, string name)
	{
		return Post("action", "newUser", "email", email, "fullName", name, "password", "pw", "phone", "5551234567").user;
	}

	// Starts the app with this user already saved, as after an earlier log-in.
	protected void StartAs(playerObject user)
	{
		PlayerPrefs.SetString("user", JsonConvert.SerializeObject(new baseReturnPlayerObject { result = 1, user = user }));
		PlayerPrefs.Save();
		StartApp();
	}

	protected playerObject SavedUser()
	{
		return JsonConvert.DeserializeObject<baseReturnPlayerObject>(PlayerPrefs.GetString("user")).user;
	}

	protected bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}
}
