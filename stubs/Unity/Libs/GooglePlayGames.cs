// Stand-in for the GooglePlayGames plugin pieces the vendored UnsupportedAppStateClient needs.
using System;

namespace GooglePlayGames.OurUtils
{
	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null) throw new ArgumentNullException();
			return value;
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
	}
}

namespace GooglePlayGames.Native
{
	public interface AppStateClient
	{
	}
}
