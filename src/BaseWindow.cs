/*
 * Base for UI windows that runs a show/hide life cycle on a direct child named "Window", with
 * optional Animator states and a fading "Fog" panel inside it. Callers use ShowWindow or
 * HideWindow, which run the subclass hook first and then either play an Animator state or, with no
 * Animator, switch the object on or off at once. The transitional showing and closing states are
 * settled by a timer counted down in FixedUpdate, which also finishes the delayed deactivation
 * asked for by DisableDelayed. Show and hide share one fog coroutine, so starting one stops the
 * other.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseWindow : MonoBehaviour
{
	/// <summary>
	/// Serves both as the time before showing becomes showed or closing becomes closed, and as the
	/// length of the fog animation.
	/// </summary>
	const float COMPLETED_STATE_TIMEOUT = 0.3f;
	float completedStateTimer = 0.0f;

	public enum State
	{
		closed,
		closing,
		showed,
		showing
	}

	private Animator _animator;
	private GameObject WindowObject;
	private GameObject FogObject;
	private Coroutine FogCoroutine;

	public State CurrentState { get; private set; }

	protected Action<bool> callbackClose;

	private bool _unclosable;
	private bool _reinitable;

	public bool Unclosable
	{
		get{ return _unclosable; }
		protected set{ _unclosable = value; }
	}

	public bool ReInitable
	{
		get{ return _reinitable; }
		protected set{ _reinitable = value; }
	}

	protected abstract void OnShow(BaseWindowOpenArgs args);
	protected abstract void OnHide();

	/// <summary>
	/// Delay before DisableDelayed actually deactivates the window object.
	/// </summary>
	const float ACTIVE_TIMEOUT = 0.3f;
	float activeTimeRemaining = ACTIVE_TIMEOUT;
	bool isActive = true;

	public virtual void Awake()
	{
		_animator = GetComponent<Animator>();

		// Only direct children are searched, and the first one named "Window" wins; Fog is
		// likewise looked for only among the Window's direct children.
		foreach (Transform childtransform in transform)
		{
			if (childtransform.gameObject.name.Equals("Window"))
			{
				WindowObject = childtransform.gameObject;
				break;
			}
		}

			foreach (Transform childtransform in WindowObject.transform)
			{
				if (childtransform.gameObject.name.Equals("Fog"))
				{
					FogObject = childtransform.gameObject;
					break;
				}
			}

		if(WindowObject == null)
		{
			Debug.LogError("WindowObject undefined");
		}
		
		ToInitState();
	}

	void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}
	
	/// <summary>
	/// Holds one delegate per owner, so subscribing twice with the same owner throws from
	/// Dictionary.Add.
	/// </summary>
	Dictionary<object, EventDelegate> events = new Dictionary<object, EventDelegate>();

	protected void SubscribeToEvent(object owner, List<EventDelegate> eventsList ,EventDelegate.Callback handler)
	{
		EventDelegate eventDelegate = new EventDelegate(handler);
		eventsList.Add(eventDelegate);
		events.Add(owner, eventDelegate);
	}

	protected void UnSubscribeToEvent(object owner, List<EventDelegate> eventsList ,EventDelegate.Callback handler)
	{
		if (!events.ContainsKey(owner)) return;
		
		// The stored delegate is found by owner alone, and that delegate is the one removed from
		// the list.
		EventDelegate eventDelegate = events[owner];
		eventsList.Remove(eventDelegate);
		events.Remove(owner);
	}

	/// <summary>
	/// Played on layer 0 by Show and Hide.
	/// </summary>
	int _windowShow = Animator.StringToHash("ShowWindow");
	int _windowHide = Animator.StringToHash("HideWindow");

	/// <summary>
	/// открытие окна
	/// </summary>
	public void ShowWindow(BaseWindowOpenArgs args = null)
	{
		// OnShow runs before the state change, so a subclass can apply its args before the window
		// appears.
		OnShow(args);
		Show();
	}

	/// <summary>
	/// Закрытие окна
	/// </summary>
	public void HideWindow()
	{
		// A window marked Unclosable ignores this call entirely, and OnHide is not run.
		if (Unclosable) return;

		OnHide();
		Hide();
	}

	void Show()
	{
		// Show is skipped only if the window is already visible, no delayed disable is pending,
		// and the window is ReInitable; otherwise it is shown again and the animation restarts.
		if (GetWinActive() && isActive && ReInitable)
		{
			return;
		}

		Enable();
		OnFogShow();
		
		if (_animator == null)
		{
			CurrentState = State.showed;
			NGUITools.SetActive(WindowObject, true);
			return;
		}

		// Starts the show state at nearly zero normalized time, so the animation plays from its
		// beginning.
		_animator.Play(_windowShow, 0, 0.00001f);
		CurrentState = State.showing;
		completedStateTimer = COMPLETED_STATE_TIMEOUT;
	}

	void Hide()
	{
		OnFogHide();
		
		if (_animator == null)
		{
			CurrentState = State.closed;
			NGUITools.SetActive(WindowObject, false);
			return;
		}

		// Hiding a window that is still showing plays the hide state near its end and sets closed
		// at once, with no closing timer.
		if (CurrentState == State.showing)
		{
			_animator.Play(_windowHide, 0, 0.99999f);
			CurrentState = State.closed;
		}
		else
		{
			_animator.Play(_windowHide, 0, 0.00001f);
			CurrentState = State.closing;
			completedStateTimer = COMPLETED_STATE_TIMEOUT;
		}
	}

	/// <summary>
	/// Возвращает состояние окна. Открыто/закрыто.
	/// </summary>
	/// <returns><c>true</c>, открыто, <c>false</c> закрыто</returns>
	public bool GetWinActive()
	{
		// Uses activeInHierarchy, so this is false when any parent is inactive, even if Window
		// itself is active.
		return WindowObject.activeInHierarchy;
	}

	void ToInitState()
	{
		// Without an Animator the window object is switched on but the state is closed; with one,
		// the state keeps its default, which is closed because it is the enum's first member.
		if (_animator == null)
		{
			NGUITools.SetActive(WindowObject, true);
			CurrentState = State.closed;
			return;
		}

	}


	void Enable()
	{
		isActive = true;
		NGUITools.SetActive(WindowObject, true);
	}

	/// <summary>
	/// Does nothing if the window is not active; Enable, called by Show, cancels a pending disable
	/// by setting isActive back to true.
	/// </summary>
	public void DisableDelayed()
	{
		if (GetWinActive()) //now active
		{
			activeTimeRemaining = ACTIVE_TIMEOUT;
			isActive = false;
		}
	}

	void LifeCycleFixedUpdate()
	{
		// The timer runs down every fixed step; with a 0.02 s step a showing window becomes showed
		// after about 16 steps, once the 0.3 s value goes below zero.
		completedStateTimer -= Time.fixedDeltaTime;

		if (CurrentState == State.closing && completedStateTimer < 0.0f)
		{
			CurrentState = State.closed;
		}
		
		if (CurrentState == State.showing && completedStateTimer < 0.0f)
		{
			CurrentState = State.showed;
		}

		if (!isActive)
		{
			activeTimeRemaining -= Time.fixedDeltaTime;
			// Once the delay runs out the object is deactivated and the flag is reset, so this
			// branch does not run again.
			if (activeTimeRemaining <= 0.0f)
			{
				NGUITools.SetActive(WindowObject, false);
				isActive = true;
			}
		}
	}

	void OnFogShow()
	{		
		if(FogObject != null)
		{
			if(FogCoroutine != null)
				StopCoroutine(FogCoroutine);
			
			// Any running fog animation is stopped first, so a quick show after hide does not
			// leave two coroutines fighting over the scale.
			FogCoroutine = StartCoroutine(AnimateFogCourutine(0.0001f, 1f));
		}
	}
	
	void OnFogHide()
	{			
		if(FogObject != null)
		{
			if(FogCoroutine != null)
				StopCoroutine(FogCoroutine);

			FogCoroutine = StartCoroutine(AnimateFogCourutine(1f, 0.0001f));
		}
	}

	IEnumerator AnimateFogCourutine(float from_, float to_)
	{
		float step = Time.fixedDeltaTime;
		float t = 0;
		
		// The step is read once at the start; for 0.0001 to 1 at t = 0.15 the value is about 0.5.
		// The last pass can push t past the timeout, so the lines after the loop set the exact end
		// value.
		while (t <= COMPLETED_STATE_TIMEOUT)
		{
			t += step;
			float delta = from_ + (to_ - from_) * t * (1 / COMPLETED_STATE_TIMEOUT);

			FogObject.transform.localScale = new Vector3(delta, delta, 1);
			// Alpha follows the same value as the scale, so the fog grows and fades together.
			FogObject.GetComponent<UIPanel>().alpha = delta;
			yield return new WaitForFixedUpdate();
		}

		FogObject.transform.localScale = new Vector3(to_, to_, 1);
		FogObject.GetComponent<UIPanel>().alpha = to_;
	}
}
