/*
 * Declares a composite key for technical data: a long and two strings.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    public interface ITechnicalDataDetail
    {
        Tuple<long, string, string> GetKey();
    }
}
