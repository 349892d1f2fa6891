// The Facebook SDK 6.x FBResult that came vendored with the game, moved here beside the FB stand-in it belongs to.
using System;
using UnityEngine;

/// <summary>
/// Wraps either a WWW request or a plain string; getters read from the WWW when one is wrapped.
/// </summary>
public class FBResult : IDisposable
{
    private bool isWWWWrapper;
    private object data;
    private string error;

    public FBResult(WWW www)
    {
        this.isWWWWrapper = true;
        this.data = www;
    }
    
    public FBResult(string data, string error = null)
    {
        this.data = data;
        this.error = error;
    }

    public Texture2D Texture
    {
        // A result built from a string always gives a null Texture.
        get { return this.isWWWWrapper ? (this.data as WWW).texture : this.data as Texture2D; }
    }

    public string Text
    {
        get { return this.isWWWWrapper ? (this.data as WWW).text : this.data as string; }
    }

    public string Error
    {
        get { return this.isWWWWrapper ? (this.data as WWW).error : this.error; }
    }

    public void Dispose()
    {
        if (this.isWWWWrapper && this.data != null)
        {
            (this.data as WWW).Dispose();
        }
        // Released once: the finalizer does not dispose it again.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Also releases the wrapped WWW when Dispose was never called.
    /// </summary>
    ~FBResult()
    {
        this.Dispose();
    }
}
