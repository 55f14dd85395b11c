using System;

namespace Mars.Common.Tools
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }

    /// <summary>
    /// Event helpers.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Raises the event when it has handlers.
        /// </summary>
        public static void RaiseSafe<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }

    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
