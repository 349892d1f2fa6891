/*
 * Holds one value of T with a validity flag and a list of change listeners. GetValue throws until
 * SetValue has run once. SetValue stores the value and notifies listeners on the first set, on a
 * change, or when forced.
 */
using System;
using UnityEngine;

public sealed class ChangableProperty<T> where T : IComparable<T> {
    public bool IsValid { get; private set; }

    /// <summary>
    /// When true, GetValue skips the validity check and returns 1 converted to T.
    /// </summary>
    public bool debug = false;

    public ChangableProperty() {
        IsValid = false;
    }

    public delegate void OnChangeDelegate(T newValue);

    private OnChangeDelegate _onChangeListeners;

    public void AddListenerOnChange(OnChangeDelegate listener) {
        if (_onChangeListeners == null) {
            _onChangeListeners = listener;
        } else {
            _onChangeListeners += listener;
        }
    }

    public void RemoveListenerOnChange(OnChangeDelegate listener) {
        if (_onChangeListeners != null) {
            _onChangeListeners -= listener;
        }
    }

    public void RemoveAllListenersOnChange() {
        _onChangeListeners = null;
    }

    void OnChange(T newValue) {
        if (_onChangeListeners != null) {
            // Listeners run in the order they were added. If one throws, the later ones are not
            // called.
            _onChangeListeners(newValue);
        }
    }

    private T _data;

    public T GetValue() {
        if(debug)
        {
            return (T)Convert.ChangeType(1, typeof(T));
        }
        if (!IsValid) {
            // Reading before the first SetValue raises OperationCanceledException.
            throw new System.OperationCanceledException("Value is not valid");
        }

        return _data;
    }

    public void SetValue(T newValue, bool forceUpdate = false) {
        // True when nothing was set yet or the value differs, so the first SetValue always
        // notifies; the validity check comes first, so an unset reference type T is not compared.
        bool isEqual = !IsValid || !_data.Equals(newValue);

        IsValid = true;
        // The value is stored before listeners run, so a listener calling GetValue sees the new
        // value.
        _data = newValue;

        if (isEqual || forceUpdate) {
            OnChange(newValue);
        }
    }
}
