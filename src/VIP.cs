/// <summary>
/// VIP status: Unknown until the server or the cache has said.
/// </summary>
public enum VIP
{
	Unknown,
	No,
	Yes,
}
