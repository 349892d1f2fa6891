/*
 * Replaces UnityEngine.Debug inside namespace Core with editor-only logging and an editor-only
 * Assert. Because of Conditional, calls to these methods and their argument expressions are
 * removed outside the editor. ServerLog is not conditional and posts a form to the configured
 * server log URL in every build.
 */
using ExitGames.Client.Photon;
using HTTP;
using System;
using System.Diagnostics;
using UnityEngine;

namespace Core
{
    static class Debug
    {
        /// <summary>
        /// Sends device id, platform, support id, current time, type and message as form fields.
        /// The response callback does nothing, and any exception is caught, so the caller never
        /// sees a failure.
        /// </summary>
        public static void ServerLog( string type, string msg )
        {
            try
            {
                WWWForm form = new WWWForm();
                form.AddField("user_id", DeviceId.GetId());
                form.AddField("platform", NativeManager.GetPlatformStringIdentity());
                form.AddField("support_id", Singleton<AppConfigManager>.Instance.serverUserId);
                form.AddField("time", PlayerProfile.GetCurrentTime().ToString());
                form.AddField("type", type);
                form.AddField("msg", msg);
                Request request = new Request("post", Singleton<AppConfigManager>.Instance.serverLogURL, form);
                request.Send((request_) =>
                    {
                    });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Throws instead of logging, so a false condition aborts the caller in the editor.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Assert(bool condition, string msg = "Some Assert")
        {
            if (!condition)
            {
                throw new Exception(msg);
            }
        }

        [Conditional("UNITY_EDITOR")]
        public static void Log(object msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        [Conditional("UNITY_EDITOR")]
        public static void Log(string msg, UnityEngine.Object context)
        {
            UnityEngine.Debug.Log(msg, context);
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogFormat(string s, params object[] p)
        {
            UnityEngine.Debug.LogFormat(s, p);
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogWarning(string s)
        {
            UnityEngine.Debug.LogWarning(s);
        }

        [Conditional("UNITY_EDITOR")]
        public static void LogError(object msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    };
}
