/*
 * Base behaviour for animated UI windows of type T. Awake finds a child named Window and, under
 * it, an optional Fog child, then poses the Animator at the end of HideWindow. HandleShow
 * activates the Window child and plays ShowWindow while the fog grows in; HandleHide plays
 * HideWindow, shrinks the fog and fires the stored close callback once. Deactivation is separate:
 * DisableDelayed switches the Window child off after 0.3 seconds of fixed updates, unless a show
 * comes first.
 */
using UnityEngine;
using System.Collections;
public class Window<T> : MonoBehaviour where T : MonoBehaviour {
    private const float _iWinActiveTimeout = 0.3f;

    /// <summary>
    /// Found lazily by Instance and overwritten in each Awake by a scene search for any object of
    /// type T, which need not be this one.
    /// </summary>
    private static T _instance;

    public static T Instance {
        get {
            if(_instance == null) {
                _instance = (T)FindObjectOfType(typeof(T));
            }
            return _instance;
        }
    }

    /// <summary>
    /// HandleShow sets this only when a callback is passed, so an earlier callback survives a show
    /// without one; it is cleared after it fires.
    /// </summary>
    protected System.Action<bool> _callbackClose;
    private Animator _animator;
    private GameObject WindowObject;
    private GameObject FogObject;
    private Coroutine FogCoroutine;

    public virtual void Awake() {
        
        _instance = (T)FindObjectOfType(typeof(T));
        _animator = GetComponent<Animator>();

        // Only direct children are searched, and the first one named Window wins; Fog is looked
        // for only among that child's direct children and may be absent.
        foreach (Transform child in transform)
        {
            if ((child.gameObject.name).Equals("Window"))
            {
                WindowObject = child.gameObject;
                break;
            }
        }
        foreach (Transform child in WindowObject.transform)
        {
            if ((child.gameObject.name).Equals("Fog"))
            {
                FogObject = child.gameObject;
                break;
            }
        }
        
        if (WindowObject == null) { Debug.LogError("WindowObject undefined"); }
        ToInitState();
    }
    
    private float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    /// <summary>
    /// False while a delayed disable is pending; Enable sets it back to true, which cancels the
    /// pending disable.
    /// </summary>
    private bool _iWinActiveActive = true;
    private int _windowShow = Animator.StringToHash("ShowWindow");
    private int _windowHide = Animator.StringToHash("HideWindow");

    private void FixedUpdate() {
        LifeCycleFixedUpdate();
    }

    public virtual void HandleShow( object[] params_ = null, System.Action <bool> call_ = null  ) {
        if( call_ != null ) {
            this._callbackClose    = call_;
        }
        
        Show();
    }

    /// <summary>
    /// With noCallback set, the stored callback is kept for a later hide.
    /// </summary>
    public virtual void HandleHide(bool result = false, bool noCallback = false) {
        Hide();
        if(!noCallback) {
            CallCloseCallback(result);
        }
    }

    protected void CallCloseCallback(bool result) {
        if(this._callbackClose != null) {
            this._callbackClose(result);
            this._callbackClose = null;
        }
    }

    private void Show() {
        Enable();
        OnFogShow();
        // Restarts ShowWindow on layer 0 from almost the start of the clip.
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    private void Hide() {
        OnFogHide();
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    public bool GetWinActive() {
        return WindowObject.activeInHierarchy;
    }
    private void ToInitState()
    {
        _animator.Play(_windowHide, 0, 1f); // Play all animations from the end.
    }
    private void Enable() {
        _iWinActiveActive = true;
        WindowObject.SetActive(true);
    }
    
    /// <summary>
    /// Arms or restarts the countdown only while the Window child is active.
    /// </summary>
    public void DisableDelayed() {
        if (GetWinActive()) {
            _iWinActiveTimeRemaining = _iWinActiveTimeout;
            _iWinActiveActive = false;
        }
    }
    
    private void LifeCycleFixedUpdate()
    {
        // Counts down one fixed step per call; with a 0.02 s fixed step, the 0.3 s timeout runs
        // out after about 15 calls.
        if (!_iWinActiveActive) {
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;

            if (_iWinActiveTimeRemaining <= 0) { // Время вышло деактивируем объект
                WindowObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    private void OnFogShow() {
        if (FogObject != null) {
            if (FogCoroutine != null)
            {
                StopCoroutine(FogCoroutine);
            }            
            FogCoroutine = StartCoroutine(AnimateFogCourutine(0.0001f, 1f));
        }
    }
    private void OnFogHide() {
        if (FogObject != null)
        {
            if (FogCoroutine != null) {
                StopCoroutine(FogCoroutine);
            }            
            FogCoroutine = StartCoroutine(AnimateFogCourutine(1f, 0.0001f));
        }
    }

    private IEnumerator AnimateFogCourutine(float from_, float to_)
    {
        // t grows by one fixed step before each use and the loop can stop short of to_, which is
        // why the exact final values are set after it. Example: from 1 to 0.0001 at t = 0.15,
        // delta is 0.50005.
        float step = Time.fixedDeltaTime;
        float tmax = _iWinActiveTimeout; // In seconds 
        float t = 0f;

        while (t <= tmax)
        {
            t += step;
            float delta = from_ + (to_ - from_) * t / tmax;
            FogObject.transform.localScale = new Vector3(delta, delta, 1);
            // The same factor drives both the scale and the UIPanel alpha.
            FogObject.GetComponent<UIPanel>().alpha = delta;
            yield return new WaitForFixedUpdate();
        }
        FogObject.transform.localScale = new Vector3(to_, to_, 1);
        FogObject.GetComponent<UIPanel>().alpha = to_;
    }

}
