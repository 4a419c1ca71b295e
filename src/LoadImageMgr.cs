using System;
using System.Collections;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Loads an image from an http(s) or file:// address into a texture.
/// </summary>
public class LoadImageMgr
{
    public static readonly LoadImageMgr instance = new LoadImageMgr();

    /// <summary>
    /// Waits for the reply, then hands back whether the image loaded and the texture.
    /// </summary>
    public IEnumerator DownloadImage(string url, Action<bool, Texture2D> callback)
    {
        bool finished = false;
        HTTPResponse reply = null;
        new HTTPRequest(new Uri(url), (request, response) =>
        {
            reply = response;
            finished = true;
        }).Send();
        while (!finished)
        {
            yield return null;
        }
        if (reply == null || reply.StatusCode != 200)
        {
            Debug.LogWarning("DownloadImage failed: " + url);
            callback(false, null);
            yield break;
        }
        Texture2D texture = new Texture2D(2, 2);
        callback(texture.LoadImage(reply.Data), texture);
    }
}
