// The Facebook SDK 6.x FBResult that came vendored with the game, moved here beside the FB stand-in it belongs to.

/// <summary>
/// Wraps a plain string.
/// </summary>
public class FBResult
{
    private object data;
    
    public FBResult(string data)
    {
        this.data = data;
    }

    public string Text
    {
        get { return this.data as string; }
    }
}
