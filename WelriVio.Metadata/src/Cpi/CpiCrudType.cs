/*
 * Bit flags that combine with |, so CreateAndUpdate is 1 | 4 = 5.
 */
using System;

namespace WelriVio.Metadata.Cpi
{
    [Flags]
    public enum CpiCrudType
    {
        None = 0,
        Create = 1 << 0,
        Read = 1 << 1,
        Update = 1 << 2,
        Delete = 1 << 3,

        CreateAndUpdate = Create | Update
    }
}
