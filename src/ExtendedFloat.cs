/*
 * Wraps a float and reports real changes through the Changed delegate, with the old and new
 * values; implicit conversions let it stand in for a float.
 */
using System;

public class ExtendedFloat
{
    private float currentValue;

    public Action<ExtendedFloatEventArgs> Changed;

    public ExtendedFloat(float value)
    {
        this.Value = value;
    }

    public float Value
    {
        get
        { 
            return this.currentValue;
        }
        set
        {
            // Only a differing value raises Changed. NaN never equals itself, so assigning NaN
            // raises it every time, and the constructor's set never reaches a handler.
            if ( this.currentValue != value )
            {
                float oldValue = this.currentValue;
                this.currentValue = value;
                this.OnChanged(new ExtendedFloatEventArgs(oldValue, this.currentValue));
            }
        }
    }

    public override string ToString()
    {
        return String.Format("[ExtendedValue: Value={0}]", Value);
    }

    protected virtual void OnChanged(ExtendedFloatEventArgs e)
    {
        if ( Changed != null )
        {
            Changed(e);
        }
    }

    #region Operators

    /// <summary>
    /// Returns a new instance, so a float assigned to an ExtendedFloat variable replaces the object
    /// and leaves its handlers behind.
    /// </summary>
    public static implicit operator ExtendedFloat(float value)
    {
        return new ExtendedFloat(value);
    }
    /// <summary>
    /// A null instance throws NullReferenceException when it reads Value.
    /// </summary>
    public static implicit operator float(ExtendedFloat currentInstance)
    {
        return currentInstance.Value;
    }

    public class ExtendedFloatEventArgs: EventArgs
    {
        public ExtendedFloatEventArgs(float oldValue, float newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public float OldValue { get; private set; }
        public float NewValue { get; private set; }
    }

    #endregion
}
