/*
 * Declares three exception types: a host that is not running, a failed exchange and a
 * cancellation. None adds data of its own; each only forwards the four usual Exception constructor
 * shapes to the base class, so callers tell the cases apart by type alone.
 */
using System;

namespace BriroDor
{
    public class HostNotRunningException : Exception
    {
        public HostNotRunningException()
        {
        }
        public HostNotRunningException(string message)
            : base(message)
        {
        }
        public HostNotRunningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// This constructor hands serialized data back to Exception so the message and inner
        /// exception are restored when an instance is deserialized.
        /// </summary>
        public HostNotRunningException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class BadCommunicationException : Exception
    {
        public BadCommunicationException()
        {
        }
        public BadCommunicationException(string message)
            : base(message)
        {
        }
        public BadCommunicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        public BadCommunicationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class CancelException : Exception
    {
        public CancelException()
        {
        }
        public CancelException(string message)
            : base(message)
        {
        }
        public CancelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        public CancelException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
