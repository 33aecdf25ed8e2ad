/*
 * Declares a type-change event delegate with an object sender and EventArgs.
 */
using System;

namespace BelveLio.Settings.Probe
{
    public delegate void TypeChangeEvent(object o, EventArgs ea);
}
