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
		void OnStateLoaded(bool success, int slot, byte[] data);
	}
}

namespace GooglePlayGames.Native
{
	public interface AppStateClient
	{
		void LoadState(int slot, BasicApi.OnStateLoadedListener listener);
		void UpdateState(int slot, byte[] data, BasicApi.OnStateLoadedListener listener);
	}
}
