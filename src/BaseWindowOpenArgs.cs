/*
 * Argument types passed to ShowWindow, each carrying the data one kind of window needs in OnShow.
 */
using UnityEngine;
using System;

/// <summary>
/// Carries no data; ShowWindow also accepts null when a window needs no arguments.
/// </summary>
public class BaseWindowOpenArgs
{


}

public class BaseWindowOpenArgsCloseCallback : BaseWindowOpenArgs
{
	/// <summary>
	/// Callback stored for the window to call when it closes; the Action&lt;bool&gt; variant below
	/// also passes a result.
	/// </summary>
	public Action closeCallback;

	public BaseWindowOpenArgsCloseCallback(Action c)
	{
		closeCallback = c;
	}
}

public class BaseWindowOpenArgsCloseCallbackBool : BaseWindowOpenArgs
{
	public Action<bool> closeCallback;
	
	public BaseWindowOpenArgsCloseCallbackBool(Action<bool> c)
	{
		closeCallback = c;
	}
}

public class InventoryWindowOpenArgs : BaseWindowOpenArgs
{
	public InventoryWindow.InventoryWindowShowState openState;
	
	public InventoryWindowOpenArgs (InventoryWindow.InventoryWindowShowState _openState)
	{
		openState = _openState;
	}
}

public class ChestWindowOpenArgs : BaseWindowOpenArgs
{
	public string _modelId;
	
	public ChestWindowOpenArgs (string modelId)
	{
		_modelId = modelId;
	}
}

public class ChestResultWindowOpenArgs : BaseWindowOpenArgs
{
	public ChestPrizeResultModel _model;
	
	public ChestResultWindowOpenArgs (ChestPrizeResultModel model)
	{
		_model = model;
	}
}

public class BaseWindowOpenArgsInteger : BaseWindowOpenArgs
{
	public int IntParam;
	
	public BaseWindowOpenArgsInteger (int i)
	{
		IntParam = i;
	}
}

public class TutorialWindowOpenArgs : BaseWindowOpenArgs
{

	public ServerSyncManager.StartGameParams startGameParams;
	
	public TutorialWindowOpenArgs (ServerSyncManager.StartGameParams _params)
	{
		startGameParams = _params;
	}
}

public class InGameNotificationWindowOpenArgs : BaseWindowOpenArgs
{
	public InGameNotificationWindow.InGameWindowType Type;
	public object[] Objects;
	
	/// <summary>
	/// Objects defaults to null, so a window reading it has to handle a missing array.
	/// </summary>
	public InGameNotificationWindowOpenArgs (InGameNotificationWindow.InGameWindowType type, object[] objects = null)
	{
		Type = type;
		Objects = objects;
	}
}
