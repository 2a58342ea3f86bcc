using System;

namespace Soltenor.Presentation
{
    /// <summary>
    /// Event arguments that carry one value.
    /// </summary>
    public class DataEventArgs<T> : EventArgs
    {
        public T Value { get; }

        public DataEventArgs(T value)
        {
            Value = value;
        }
    }
}
