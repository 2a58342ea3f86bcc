/*
 * Holds the outcome of one step, read-only outside the class: a success flag, a payload, a
 * message, and a flag marking failures that came from an exception.
 */
namespace Soltenor.Utilities
{
    public class ChainResult<T>
    {
        public bool IsSuccess { get; private set; }
        public string Message { get; private set; }
        public bool IsException { get; private set; }
        public T Object { get; private set; }

        /// <summary>
        /// By default the result is a failure with the default payload and an empty message.
        /// </summary>
        public ChainResult() : this(false, default(T), string.Empty) { }

        public ChainResult(bool isSuccess, T obj, string message) : this(isSuccess, obj, message, false) { }

        public ChainResult(bool isSuccess, T obj, string message, bool isException)
        {
            IsSuccess = isSuccess;
            Object = obj;
            Message = message;
            IsException = isException;
        }
    }
}
