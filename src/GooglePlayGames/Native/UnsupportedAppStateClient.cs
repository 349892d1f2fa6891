/*
 * Rejects every app-state load and update by throwing NotImplementedException with the message
 * given at construction.
 */
using System;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Native
{
    internal class UnsupportedAppStateClient : AppStateClient
    {
        private readonly string mMessage;

        internal UnsupportedAppStateClient(string message)
        {
            mMessage = Misc.CheckNotNull(message);
        }

        /// <summary>
        /// The listener is never invoked; callers only see the exception.
        /// </summary>
        public void LoadState(int slot, BasicApi.OnStateLoadedListener listener)
        {
            throw new NotImplementedException(mMessage);
        }

        public void UpdateState(int slot, byte[] data, BasicApi.OnStateLoadedListener listener)
        {
            throw new NotImplementedException(mMessage);
        }
    }
}
