/// <summary>
/// A chest's state as the server sends it (by name or number), in this order.
/// </summary>
public enum ChestState
{
	locked,
	canUnlock,
	unlocking,
	canOpen,
}
