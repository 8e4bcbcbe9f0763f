/*
 * Empty EventArgs subclass: the event itself is the only signal.
 */
using System;

namespace LorviNix.Models
{
    public class CallRedrawFinishedEventArgs : EventArgs
    {
    }
}
