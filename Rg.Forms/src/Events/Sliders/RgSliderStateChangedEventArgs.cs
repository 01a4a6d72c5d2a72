/*
 * A read-only snapshot of a slider's state for handlers: the change in value, the new value and
 * the range bounds. The constructor takes them in the order delta, value, maximum, minimum, with
 * the maximum before the minimum.
 */
using System;

namespace Rg.Forms.Events.Sliders
{
    public class RgSliderStateChangedEventArgs : EventArgs
    {
        public double Delta { get; }

        public double Value { get; }

        public double MaxValue { get; }

        public double MinValue { get; }

        public RgSliderStateChangedEventArgs(double delta, double value, double maxValue, double minValue)
        {
            Delta = delta;
            Value = value;
            MaxValue = maxValue;
            MinValue = minValue;
        }
    }
}
