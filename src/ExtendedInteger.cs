/*
 * Wraps an int and reports each assignment through Changed with the old and new values; Json.NET
 * ignores the delegate, and implicit conversions let the wrapper be used like an int.
 */
using System;
using Newtonsoft.Json;

public class ExtendedInteger
{
    [JsonIgnore]
    public Action<ExtendedIntegerEventArgs> Changed;

    private int currentValue;

    /// <summary>
    /// Starts at zero and gives a parameterless way to build an instance.
    /// </summary>
    public ExtendedInteger() : this(0)
    {
    }

    public ExtendedInteger(int value)
    {
        this.Value = value;
    }

    public int Value
    {
        get
        { 
            return this.currentValue;
        }
        // Raises Changed on every set, equal values included.
        set 
        {
            int oldValue = this.currentValue;
            this.currentValue = value;
            this.OnChanged(new ExtendedIntegerEventArgs(oldValue, this.currentValue));
        }
    }

    public override string ToString()
    {
        return String.Format("[ExtendedValue: Value={0}]", Value);
    }

    protected virtual void OnChanged(ExtendedIntegerEventArgs e)
    {
        if ( Changed != null )
        {
            Changed(e);
        }
    }

    #region Operators

    /// <summary>
    /// Creates a new instance each time, so assigning an int to an existing variable replaces the
    /// object along with its Changed subscribers.
    /// </summary>
    public static implicit operator ExtendedInteger(int value)
    {
        return new ExtendedInteger(value);
    }
    public static implicit operator int(ExtendedInteger currentInstance)
    {
        return currentInstance.Value;
    }

    public class ExtendedIntegerEventArgs: EventArgs
    {
        public ExtendedIntegerEventArgs(int oldValue, int newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public int OldValue { get; private set; }
        public int NewValue { get; private set; }
    }

    #endregion
}
