/*
 * A plain Exception subclass with an empty or message-only constructor and no added data.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.Exceptions
{
    public class WrongImplementation : Exception
    {
        public WrongImplementation()
        {
        }

        public WrongImplementation(string message) : base(message)
        {
        }
    }
}
