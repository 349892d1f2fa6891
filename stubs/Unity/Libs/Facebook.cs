// Stand-in for the Facebook SDK's IfNotExist (missing from the vendored FBComponentFactory).
namespace Facebook
{
	public enum IfNotExist { AddNew }
}
