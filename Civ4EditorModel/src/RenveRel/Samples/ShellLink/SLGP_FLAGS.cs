using System;
using System.Runtime.InteropServices.ComTypes;

namespace RenveRel.Samples.ShellLink
{
    /// <summary>
    /// Flags enum of single-bit values, combinable with bitwise OR.
    /// </summary>
    [Flags]
    public enum SLGP_FLAGS
    {
        SLGP_SHORTPATH = 0x1,
        SLGP_UNCPRIORITY = 0x2,
        SLGP_RAWPATH = 0x4,
    }
}
