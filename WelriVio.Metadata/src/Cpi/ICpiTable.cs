/*
 * Table metadata exposed as three string-keyed dictionaries of attributes, references and arrays.
 */
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public interface ICpiTable
    {
        Dictionary<string, CpiAttribute> Attributes { get; }
        Dictionary<string, CpiReference> References { get; }
        Dictionary<string, CpiArray> Arrays { get; }
    }
}
