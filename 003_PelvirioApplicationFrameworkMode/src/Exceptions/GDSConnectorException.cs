/*
 * A plain Exception subclass with the standard constructors: none, a message, or a message
 * wrapping an inner exception; it adds no data of its own.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.Exceptions
{
    public class GDSConnectorException : Exception
    {
        public GDSConnectorException()
        {
        }

        public GDSConnectorException(string message) : base(message)
        {
        }

        public GDSConnectorException(string message, Exception innerExcpetion) : base(message, innerExcpetion)
        {
        }
    }
}
