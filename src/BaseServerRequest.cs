/*
 * Shared request and response handling for server calls. A subclass's public method calls one of
 * three send helpers, which store the caller's callback and post a form to the lobby URL plus a
 * path, to a full URL, or with all parameters encrypted into one field. OnServerAnswer then turns
 * an empty reply into a default T, or hands the text to the subclass's ParceServerAnswer, which
 * ends by calling CallCallback. Because the callback lives in one field, each instance handles one
 * request at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseServerRequest<T> where T : ServerRequestArgs, new()
{
	/// <summary>
	/// Method string passed to every HTTP.Request that the three send helpers build.
	/// </summary>
	public const string SEND_METOD = "post";

	protected abstract void ParceServerAnswer (string jsonResponce);

	/// <summary>
	/// Holds the callback for the request in flight; a second send before the answer logs an error
	/// and replaces it.
	/// </summary>
	private Action<T> callback;

	protected ServerAPIMng serverApiManager;

	public BaseServerRequest (ServerAPIMng serverApiManager)
	{
		this.serverApiManager = serverApiManager;
	}

	protected void SendRequest(string serverPath, WWWForm form, Action<T> _callback)
	{
		if (callback != null)
			Debug.LogError (GetType ().ToString () + " callBack != null");

		callback = _callback;

		HTTP.Request theRequest = new HTTP.Request (SEND_METOD, Singleton<AppConfigManager>.Instance.lobbyServerURL + serverPath, form);
		theRequest.Send (OnServerAnswer);

	}

	protected void SendRequestCustomServer(string fullServerPath, WWWForm form, Action<T> _callback)
	{
		if (callback != null)
			Debug.LogError (GetType ().ToString () + " callBack != null");

		callback = _callback;

		HTTP.Request theRequest = new HTTP.Request (SEND_METOD, fullServerPath, form);

		theRequest.Send (OnServerAnswer);

	}

	protected void SendRequestEncode(string serverPath, Dictionary<string, string> params_, Action<T> _callback)
	{
		if (callback != null)
			Debug.LogError (GetType ().ToString () + " callBack != null");

		callback = _callback;
		// The identity fields are added to the caller's dictionary itself, so a dictionary that
		// already holds user_id, player_id or platform makes Add throw.
		params_.Add ("user_id", DeviceId.GetId());
		params_.Add ("player_id", Singleton<AppConfigManager>.Instance.serverUserId);
		params_.Add ("platform", NativeManager.GetPlatformStringIdentity());

		// The whole parameter set is serialized to JSON and sent encrypted as a single data field,
		// unlike the plain forms the other two helpers post.
		string jsonString = Utils.FromDictionaryToJson (params_);

		WWWForm form = new WWWForm ();
		form.AddField ("data", AES.Encrypt (jsonString));

		HTTP.Request theRequest = new HTTP.Request (SEND_METOD, Singleton<AppConfigManager>.Instance.lobbyServerURL + serverPath, form);
		theRequest.Send (OnServerAnswer);

	}

	private void OnServerAnswer(HTTP.Request request)
	{
		// A null response or an empty body skips parsing but still answers the caller with a
		// parameterless T.
		if (request.response == null || request.response.Text == null || request.response.Text.Length == 0) 
		{
			Debug.LogError (this.GetType ().ToString () + " responce FAILED ");

			T responce = new T ();

			CallCallback (responce);

			return;
		}

		ParceServerAnswer(request.response.Text);
	}

	protected void CallCallback(T responceArgs)
	{
		if (callback != null)
		{
			callback(responceArgs);
			// Cleared after the call, so a later CallCallback does nothing and the instance can
			// send again.
			callback = null;
		}
	}

	/// <summary>
	/// Starting form for the plain send paths: user id, locale and server key from
	/// AppConfigManager.
	/// </summary>
	protected WWWForm GetBaseForm()
	{
		WWWForm form = new WWWForm();

		form.AddField("userId", Singleton<AppConfigManager>.Instance.serverUserId);
		form.AddField("locale", Singleton<AppConfigManager>.Instance.GetLocaleString());
		form.AddField("serverKey", Singleton<AppConfigManager>.Instance.serverKey);

		return form;
	}
}
