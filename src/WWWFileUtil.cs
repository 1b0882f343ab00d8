/*
 * Runs WWW downloads as coroutines on PokerClient.Instance and reports the results to the
 * LuaModule. Each public WWW* method builds an iterator, records it in downloadingMap under its
 * URL and then starts it. The coroutine removes that entry once the request is done and calls
 * HandleFileDownload or HandleTextureDownload. The cache variants read a local file at nativePath
 * when it exists; otherwise they download and write the bytes there. RemoveDownloadCoroutine with
 * isStopCoroutine lets a caller cancel a tracked request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Telvirex;
using Newtonsoft.Json;

public class WWWFileUtil
{
	static WWWFileUtil mInstance;

	public static WWWFileUtil Instance{
		get{ 
			if (mInstance == null) {
				
				mInstance = new WWWFileUtil ();
			}
			return mInstance;
		}	 
	}
	/// <summary>
	/// Holds one iterator per URL. It is the same object handed to StartCoroutine, which is what
	/// lets StopCoroutine find it.
	/// </summary>
	private Dictionary<string ,IEnumerator > downloadingMap = new Dictionary<string, IEnumerator> ();

	public void WWWDownloadFile(string url, int version)
	{
		IEnumerator ie = DownloadFile (url, version);
		// The iterator is recorded before starting, because StartCoroutine runs it up to its first
		// yield immediately.
		AddDownloadCoroutine (url , ie);
		PokerClient.Instance.StartCoroutine (ie);
	}

	public void WWWLoadFromCacheOrDownload(string url, int version, string nativePath){
		IEnumerator ie = LoadFromCacheOrDownload (url, version, nativePath);
		AddDownloadCoroutine (url, ie);
		PokerClient.Instance.StartCoroutine (ie);

	}

	public void WWWLoadTextureFromCacheOrDownload(string url, int version, string nativePath)
	{
		IEnumerator ie = LoadTextureFromCacheOrDownload (url, version, nativePath);
		AddDownloadCoroutine (url, ie);
		PokerClient.Instance.StartCoroutine (ie);
	}

	public void WWWDownloadWithNotify(string url, int version)
	{
		IEnumerator ie = DownloadWithNotify (url, version);
		AddDownloadCoroutine (url, ie);
		PokerClient.Instance.StartCoroutine (ie);
	}

	public void RemoveDownloadCoroutine(string url, bool isStopCoroutine = false)
	{
		if (downloadingMap.ContainsKey (url)) {
			// Without isStopCoroutine the entry is only forgotten and the download keeps running.
			// An unknown url does nothing.
			if (downloadingMap [url] != null && isStopCoroutine) {
				PokerClient.Instance.StopCoroutine (downloadingMap [url]);
			}
			downloadingMap.Remove (url);
		}
	}

	public void AddDownloadCoroutine(string url, IEnumerator ie)
	{
		// A second request for the same URL replaces the stored iterator, and the earlier
		// coroutine is not stopped.
		if (downloadingMap.ContainsKey (url)) {
			Debug.LogWarning ("当前已有当前url" + url + ", 将会覆盖掉!");
			downloadingMap [url] = ie;
		} else {
			downloadingMap.Add (url, ie);
		}
	}


	private IEnumerator DownloadFile(string url, int version)
	{
		WWW www = new WWW (url);
		yield return www;
		RemoveDownloadCoroutine (url);
		if (www.error != null) {
			Debug.LogWarning ("DownloadFile Error: " + www.error + ". url=" + url);
			// Lua receives the same WWW on failure as on success, with its error set.
			PokerClient.Instance.FindModule<LuaModule> (PokerClient.LuaModuleName).HandleFileDownload (url, www);
		} else {
			PokerClient.Instance.FindModule<LuaModule> (PokerClient.LuaModuleName).HandleFileDownload (url, www);
			if (www.assetBundle != null) {
				// Unload(false) frees the bundle but leaves assets already loaded from it in
				// memory.
				www.assetBundle.Unload (false);
			}
		}
	}

	private IEnumerator LoadFromCacheOrDownload(string url, int version, string nativePath)
	{
		string newURL = url;
		// A null or empty nativePath turns caching off, and the url is fetched as given.
		bool pathIsRight = (nativePath != null && nativePath != string.Empty);
		if (pathIsRight) {
			string dir = Path.GetDirectoryName(nativePath);
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			if (File.Exists(nativePath)) {
				newURL = "file://" + nativePath;
			}	
		}
		WWW www = new WWW (newURL);
		yield return www;
		RemoveDownloadCoroutine (url);
		if (www.error != null) {
			Debug.LogWarning ("LoadCacheOrDownload Error: " + www.error + ". url=" + newURL);
			PokerClient.Instance.FindModule<LuaModule> (PokerClient.LuaModuleName).HandleFileDownload (url, www);
		} else {
			// Each read of www.texture makes a new texture, so it is read once and destroyed.
			Texture2D texture = www.texture;
			if (texture != null) {
				Debug.LogWarning (texture.width + " :: " + texture.height);
				UnityEngine.Object.Destroy (texture);
			}
			PokerClient.Instance.FindModule<LuaModule> (PokerClient.LuaModuleName).HandleFileDownload (url, www);

			if (www.assetBundle != null) {
				www.assetBundle.Unload (false);
			}
			// The cache is written only after a network load, since a cache hit means the file
			// already exists. The extra yield waits one frame after the write.
			if (pathIsRight && !File.Exists(nativePath)) {
				File.WriteAllBytes (nativePath, www.bytes);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Returns false when the file is missing, holds no image, or reading it throws, leaving comp
	/// unchanged.
	/// </summary>
	public static bool SetTextureFromCache(UITexture comp, string nativePath)
	{
		if (File.Exists (nativePath)) {
			
			try {
				FileStream fs = new FileStream (nativePath, FileMode.OpenOrCreate, FileAccess.Read);
				fs.Seek (0, SeekOrigin.Begin);
				byte[] bytes = new byte[fs.Length];
				fs.Read (bytes, 0, (int)fs.Length);
				fs.Close ();
				fs.Dispose ();
				fs = null;
				// The 2x2 size is only the starting size; LoadImage resizes the texture to the
				// decoded image.
				Texture2D tempTexture = new Texture2D (2, 2);
				tempTexture.anisoLevel = 3;
				tempTexture.filterMode = FilterMode.Bilinear;
				if (!tempTexture.LoadImage (bytes)) {
					UnityEngine.Object.Destroy (tempTexture);
					return false;
				}
				comp.mainTexture = tempTexture;
				return true;
			} catch (Exception) {
			}
		}
		return false;
	}
	private IEnumerator LoadTextureFromCacheOrDownload(string url, int version, string nativePath)
	{
		string newURL = url;
		bool pathIsRight = (nativePath != null && nativePath != string.Empty);
		bool isCache = false;
		if (pathIsRight) {
			string dir = Path.GetDirectoryName(nativePath);
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			if (File.Exists(nativePath)) {
				isCache = true;
				newURL = nativePath;
			}	
		}

		if (isCache) {
			// The short wait makes the Lua callback run on a later frame, not inside the WWW* call
			// that started it.
			yield return new WaitForSeconds (0.03f);
			RemoveDownloadCoroutine (url);
			try {
				FileStream fs = new FileStream (newURL, FileMode.OpenOrCreate, FileAccess.Read);
				fs.Seek (0, SeekOrigin.Begin);
				byte[] bytes = new byte[fs.Length];
				fs.Read (bytes, 0, (int)fs.Length);
				fs.Close ();
				fs.Dispose ();
				fs = null;
				Texture2D tempTexture = new Texture2D (2, 2);
				tempTexture.anisoLevel = 3;
				tempTexture.filterMode = FilterMode.Bilinear;
				bool loaded = tempTexture.LoadImage (bytes);
				if (!loaded) {
					// A cache file that holds no image is dropped, so the next request downloads it.
					File.Delete (newURL);
					UnityEngine.Object.Destroy (tempTexture);
				}
				PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleTextureDownload (url, loaded, loaded ? tempTexture : null);


			}catch(Exception e) {
				// Any read or decode exception reports failure to Lua with no texture.
				Debug.LogWarning ("LoadTextureFromCacheOrDownload Exception: " + e + ". url=" + newURL);
				PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleTextureDownload (url, false, null);
			}
		} else {
			WWW www = new WWW (newURL);
			yield return www;
			RemoveDownloadCoroutine (url);
			// A failed download reports false with no texture and writes no cache file.
			if (www.error != null){
				Debug.LogWarning ("LoadTextureFromCacheOrDownload Error: " + www.error + ". url=" + newURL);
				PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleTextureDownload (url, false, null);
				yield break;
			}
			// On success the texture is passed to Lua and is not destroyed here.
			Texture2D texture = www.texture;
			PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleTextureDownload (url, true, texture);
			if (www.assetBundle != null) {
				www.assetBundle.Unload (false);
			}
			if (pathIsRight && !File.Exists(nativePath)) {
				File.WriteAllBytes (nativePath, www.bytes);
				yield return 0;
			}
		}
	}
		

	private IEnumerator DownloadWithNotify(string url, int version)
	{
		WWW www = new WWW (url);
		yield return null;
		while(!www.isDone) {
			PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleFileDownload (url, www);
			RemoveDownloadCoroutine (url);
			yield return null;	
		}

		if (www.error != null) {
			Debug.LogWarning ("DownloadFile Error: " + www.error + ". url=" + url);
			PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleFileDownload (url, www);
			RemoveDownloadCoroutine (url);
			yield break;
		} else {
			PokerClient.Instance.FindModule<LuaModule>(PokerClient.LuaModuleName).HandleFileDownload (url, www);
			if (www.assetBundle != null) {
				www.assetBundle.Unload (false);
			}
		}
	}


	static bool ChangeURLToNative(string url, ref string native)
	{
		int du = url.LastIndexOf("/");
		if (du == -1 && url.Length > 6) {
			native = url;
		}
		if (du < 2) {
			return false;
		}
		int du2 = url.LastIndexOf("/", du - 1) + 1;
		if (du2 < du && du2 < url.Length) {
			native = url.Substring(du2, url.Length - du2).Replace("/", string.Empty);
		} else {
			return false;
		}
		native = native.Replace("?", string.Empty);
		return true;
	}

}
