/*
 * Event raised with a window's type and whether it was opened or closed.
 */
using UnityEngine;
using Core;
using System;

public class BaseWindowEvent : Core.Event
{
	public enum EventType
	{
		opened,
		closed
	}
	
	public EventType Type;
	public Type WindowType;

	public BaseWindowEvent(Type windowType, EventType type)
		: base()
	{
		WindowType = windowType;
		Type = type;
	}
	
}
