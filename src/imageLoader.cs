/*
 * Shows an image in a UITexture, taking it from a cached file of the same name in the persistent
 * data folder when one can be read, and otherwise downloading it and caching its bytes. loadImage
 * turns the spinner on, stores the location and starts the coroutine, which turns the spinner off
 * once a texture has been set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

public class imageLoader : MonoBehaviour
{

	public GameObject spinner;
	public UITexture theImage;
	private string imageLocation;

	void Start()
	{
	}

	void Update()
	{
	}

	public void loadImage(string image)
	{
		spinner.SetActive (true);
		imageLocation = image;
		StartCoroutine (startImageLoad ());
	}

	private IEnumerator startImageLoad ()
	{
		//check if this image is saved locally
		string location = imageLocation;
		// For "a/b/c.png" the last slash gives "c.png"; with no slash, position is -1 and the
		// whole location becomes the file name.
		int position = imageLocation.LastIndexOf('/');
		string fileNameImage = imageLocation.Substring(position+1);
		string filePath = "file://" + Path.Combine(Application.persistentDataPath, fileNameImage);

		filePath = "file://" + Application.persistentDataPath + "/" + fileNameImage;

		WWW download = new WWW(filePath);

		yield return download;

		if (download == null || download.text == string.Empty || download.error != null) 
		{
			//it doesnt really exist
			WWW www = new WWW (location);
			yield return www;

			theImage.mainTexture = www.texture;

			if (www.error == null)
			{
				var filename = Application.persistentDataPath + "/" + fileNameImage;
				System.IO.File.WriteAllBytes(filename, www.bytes);
			}

		} 
		else 
		{
			//it exists so just load it up
			theImage.mainTexture = download.texture;
		}

		spinner.SetActive (false);
	}
}
