/*
 * Shares text through NativeShare and attaches shareImage as a JPEG written to the persistent data
 * folder when one is set. If that file cannot be found afterwards, only the text is shared.
 */
using System;
using System.IO;
using UnityEngine;

public class SocialShare : MonoBehaviour {
	public Texture2D shareImage;
	
	public void Share(String text)
	{
		if (shareImage == null) {
			NativeShare.Share (text);
		} else {
			var path = Application.persistentDataPath + "/shareImage.jpg";
			File.WriteAllBytes (path, shareImage.EncodeToJPG ());
			Debug.Log("Wrote file :" + shareImage.name);

			if(File.Exists(path)) {
				Debug.Log("Sharing file");
				NativeShare.Share (text, path, "", "", "image/jpeg");
			} else {
				NativeShare.Share (text);
				Debug.Log ("Can't find file");
			}
		}
	}
}
