/*
 * Builds form POST requests to the API server and turns each reply into one of three callbacks.
 * sendToServer starts a WWW request that carries the api key, the version and every given field,
 * both as form fields and as headers; it also records the send time and clears serialized.
 * waitForServer must then run as a coroutine on that WWW to wait for it and route the reply.
 * Callers set onSuccess, onFail and onTimeOut beforehand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class serverObjects
{
	public static string VERSIONID = "0.1";

	public static string APIKEY = "YOUR_API_KEY";
	public static string SERVERADDRESS = "https://api-host.example/api/";
	/// <summary>
	/// Holds the last reply text; it is cleared on each send and set only once a non-empty reply
	/// arrives.
	/// </summary>
	public string serialized;

	public delegate void MyDelegateSuccess(string serverJson);
	public delegate void MyDelegateFail(string serverJson);
	public delegate void MyDelegateTimeOut();

	public MyDelegateSuccess onSuccess;
	public MyDelegateFail onFail;
	public MyDelegateTimeOut onTimeOut;
	/// <summary>
	/// Time.timeSinceLevelLoad at the last send, so it counts from zero again after a scene loads.
	/// </summary>
	public float lastTimeRequest;
	// Use this for initialization
	void Start () 
	{
	}

	public WWW sendToServer(List<objectFields> data, string endPoint="index.php")
	{
		WWWForm post = new WWWForm();
		post.headers["Content-Type"] = "application/json";
		post.AddField ("apikey", APIKEY);
		post.AddField ("version", VERSIONID);
		post.headers.Add ("apikey", APIKEY);
		post.headers.Add ("version", VERSIONID);

		foreach(objectFields obj in data) {
			post.AddField (obj.name, obj.value);
			post.headers.Add (obj.name, obj.value);
			// Password values are masked in the log, while every other field value is logged as
			// sent.
			Debug.Log(obj.name + " : " + (obj.name == "password" ? "***" : obj.value));
		}

		WWW download = new WWW(SERVERADDRESS + endPoint, post);
		Debug.Log(SERVERADDRESS + endPoint);

		serialized = string.Empty;
		//return
		lastTimeRequest = Time.timeSinceLevelLoad;

		return download;
	}

	//version with a picture
	public WWW sendToServer(List<objectFields> data, string endPoint, byte[] bytes)
	{
		WWWForm post = new WWWForm();
		post.headers["Content-Type"] = "application/json";
		post.AddField ("apikey", APIKEY);
		post.AddField ("version", VERSIONID);
		post.AddField ("devicecode", SystemInfo.deviceUniqueIdentifier);
		post.headers.Add ("apikey", APIKEY);
		post.headers.Add ("version", VERSIONID);
		post.headers.Add ("devicecode", SystemInfo.deviceUniqueIdentifier);

		foreach(objectFields obj in data) {
			post.AddField (obj.name, obj.value);
			post.headers.Add (obj.name, obj.value);
			Debug.Log(obj.name + " : " + (obj.name == "password" ? "***" : obj.value));
		}

		post.AddBinaryData ("file", bytes, "screenShot.jpg", "image/jpg");

		WWW download = new WWW(SERVERADDRESS + endPoint, post);

		serialized = string.Empty;
		//return
		lastTimeRequest = Time.timeSinceLevelLoad;

		return download;
	}


	public IEnumerator waitForServer(WWW download)
	{ 
		yield return download;
		Debug.Log (download.error);
		Debug.Log (download.text);
		Debug.Log (download);
		Debug.Log ("api call");
		// An empty body, a transport error or a null WWW all count as a timeout.
		if (download == null || download.text == string.Empty || download.error != null) 
		{
			if(onTimeOut != null)
				onTimeOut();
		} 
		else 
		{
			serialized = download.text;

			Debug.Log (serialized);

			//check for the result
			baseReturnObject resultObject = null;
			// Parse errors are swallowed, so a body that is not JSON falls through to the null
			// check below.
			try
			{
				resultObject = Newtonsoft.Json.JsonConvert.DeserializeObject<baseReturnObject>(serialized);
			}
			catch(Newtonsoft.Json.JsonException)
			{
			}

			//not an answer from the server, such as an error page
			if(resultObject == null)
			{
				if(onTimeOut != null)
					onTimeOut();
			}
			//fail
			else if(resultObject.result == 0)
			{
				// Reached only when result is 0; every other value, negatives included, goes to
				// onSuccess.
				if(onFail != null)
					onFail(serialized);
			}	
			else
			{
				if(onSuccess != null)
					onSuccess(serialized);
			}
		}
	}
}

/// <summary>
/// One name/value pair, sent both as a form field and as a header of the same name.
/// </summary>
public class objectFields
{
	public string name { get; set; }
	public string value { get; set; }
}
