/*
 * Wraps a bool so that handlers on Changed hear every assignment through Value, with the old and
 * new values; Json.NET skips the delegate, and implicit conversions let the wrapper stand in for a
 * bool.
 */
using System;
using Newtonsoft.Json;

public class ExtendedBool {
    [JsonIgnore]
    public Action<ExtendedBoolEventArgs> Changed;

    private bool currentValue;

    public ExtendedBool(bool value) {
        this.Value = value;
    }

    public bool Value
    {
        get
        { 
            return this.currentValue;
        }
        // Raises Changed on every set, even when the value is unchanged; the constructor's set
        // reaches no handler because none can be attached yet.
        set 
        {
            bool oldValue = this.currentValue;
            this.currentValue = value;
            this.OnChanged(new ExtendedBoolEventArgs(oldValue, this.currentValue));
        }
    }

    public override string ToString()
    {
        return String.Format("[ExtendedValue: Value={0}]", Value);
    }

    protected virtual void OnChanged(ExtendedBoolEventArgs e)
    {
        if ( Changed != null )
        {
            Changed(e);
        }
    }

    #region Operators

    /// <summary>
    /// Makes a new instance, so assigning a bool to an ExtendedBool variable replaces the object
    /// and leaves its Changed handlers behind.
    /// </summary>
    public static implicit operator ExtendedBool(bool value)
    {
        return new ExtendedBool(value);
    }
    public static implicit operator bool(ExtendedBool currentInstance)
    {
        return currentInstance.Value;
    }

    public class ExtendedBoolEventArgs: EventArgs
    {
        public ExtendedBoolEventArgs(bool oldValue, bool newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public bool OldValue { get; private set; }
        public bool NewValue { get; private set; }
    }

    #endregion
}
