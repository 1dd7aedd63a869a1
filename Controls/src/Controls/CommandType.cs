/*
 * Flags enumeration of command kinds, from None through System.
 */
using System;

namespace Calculation.Controls
{
    [Flags]
    public enum CommandType
    {
        None = 0,
        Add = 1,
        Create = 2,
        Remove = 3,
        Custom = 4,
        System = 8
    }
}
