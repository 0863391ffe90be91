/*
 * Parameter handling flags; CreateNew combines Create and Clear, giving 0x03.
 */
using System;

namespace WelriVio.Database
{
    [Flags]
    public enum ParameterUsage
    {
        None = 0x00,
        Create = 0x01,
        Clear = 0x02,
        CreateNew = Create | Clear,
    }
}
