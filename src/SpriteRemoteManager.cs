/*
 * Loads sprites from image files on disk and from remote urls, keeping downloaded ones in static
 * dictionaries shared by all callers. SetupRemoteSprite answers from the cache at once, or queues
 * the callback under its url. Only the first request for a url starts the LoadImageFromUrl
 * coroutine. That coroutine builds the sprite, caches it if the download had no error, calls each
 * queued callback and then clears the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class SpriteRemoteManager : Singleton<SpriteRemoteManager>
{
	private static Dictionary<string, Sprite> _cachedSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Callbacks waiting on a url whose download is running; a url present here means its coroutine
    /// has started and not yet finished.
    /// </summary>
    private static Dictionary<string, List<Action<Sprite, string>>> _loadingPendings = new Dictionary<string, List<Action<Sprite, string>>>();

    public static Sprite GetLocalSprite(string spriteName)
    {
        // File.ReadAllBytes throws if the named file is missing under the persistent data path.
        byte[] bytes = System.IO.File.ReadAllBytes(GetFilePath(spriteName));
        var texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);
        texture.wrapMode = TextureWrapMode.Clamp;

        // Crops the largest centred square. A 300 by 200 image gives x 50, y 0 and a 200 by 200
        // rect; a 200 by 300 image gives x 0, y 50.
        Rect square = new Rect((texture.width >= texture.height ? (texture.width - texture.height) / 2 : 0), (texture.width <= texture.height ? (texture.height - texture.width) / 2 : 0), (texture.width <= texture.height ? texture.width : texture.height), (texture.width <= texture.height ? texture.width : texture.height));

        return Sprite.Create(texture, square, new Vector2(0.5f, 0.5f), 100);
    }

    public static void SetupRemoteSprite(string url_, Action<Sprite,string> callback_)
    {
		// A null url or a null callback returns without calling anything.
		if (url_ == null || callback_==null) return;

		if (SpriteRemoteManager._cachedSprites.ContainsKey(url_))
        {
            callback_(SpriteRemoteManager._cachedSprites[url_], url_);
        }
        else
        {
                if (_loadingPendings.ContainsKey(url_))
                {
                    _loadingPendings[url_].Add(callback_);
                }
                else
                {
                    _loadingPendings.Add(url_, new List<Action<Sprite, string>>() { callback_ });
                    Singleton<SpriteRemoteManager>.Instance.StartCoroutine(Singleton<SpriteRemoteManager>.Instance.LoadImageFromUrl(url_));
                }
        }
    }
    public Sprite GetCachedSprite(string url_)
    {
        if (!SpriteRemoteManager._cachedSprites.ContainsKey(url_)) return null;
        return SpriteRemoteManager._cachedSprites[url_];
    }
    private static void AddCachedSprite(string url_, Sprite sprite_)
    {
        if (!SpriteRemoteManager._cachedSprites.ContainsKey(url_))
            SpriteRemoteManager._cachedSprites.Add(url_, sprite_);
    }

    private static string GetSpriteName(string url_)
    {
        return string.Format("{0}.png", GetHashString(url_));
    }

    private static string GetFilePath(string s_)
    {
        return string.Format("{0}/{1}", Application.persistentDataPath, s_);
    }

    private static string GetHashString(string s_)
    {
        //Encode
        var encoder = new System.Text.UnicodeEncoding();
        // UnicodeEncoding gives UTF-16 little-endian bytes, and the 16-byte MD5 hash becomes 32
        // lowercase hex characters, so a given url always maps to the same name.
        byte[] bytes = encoder.GetBytes(s_);

        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hash = md5.ComputeHash(bytes);

        //Convert  to string
        string sRes = string.Empty;
        foreach (byte b in hash)
            sRes += string.Format("{0:x2}", b);

        return sRes;
    }

    private IEnumerator LoadImageFromUrl(string url_)
    {
        string requestURL = url_;
        // A url with neither scheme is treated as a path relative to the static server url.
        if (!url_.Contains("https:") && !url_.Contains("http:"))
        {
            requestURL = Singleton<AppConfigManager>.Instance.serverStaticURL + url_;
        }

        WWW www = new WWW(requestURL);

        yield return www;
        
        if ((www.error != null) && (www.error.Length > 0))
        {
            Debug.LogError(" " + Singleton<AppConfigManager>.Instance.serverStaticURL + url_ + "  /" + www.error + "/");
        }

        // The sprite is built even when the download reported an error, so every waiting
        // callback still gets called; only a downloaded one is cached, so a failed url is tried
        // again.
        var texture = www.texture;
        bool downloaded = string.IsNullOrEmpty(www.error);
        www.Dispose();
        Rect rectangle = new Rect(0, 0, texture.width, texture.height);
        // Unlike GetLocalSprite, this sprite uses the whole texture, a bottom-left pivot and one
        // pixel per unit.
        var sprite = Sprite.Create(texture, rectangle, Vector2.zero, 1f);
        if (downloaded)
            SpriteRemoteManager.AddCachedSprite(url_, sprite);

        if (_loadingPendings.ContainsKey(url_))
        {
            foreach (Action<Sprite, string> call in _loadingPendings[url_])
            {
                // Each callback is guarded, so one that throws does not stop the rest or leave the
                // url in the pending table.
                try
                {
                    call(sprite, url_);
                }
                catch(System.Exception exp)
                {
                    Debug.LogException(exp);
                }
            }
            _loadingPendings.Remove(url_);
        }
    }
}
