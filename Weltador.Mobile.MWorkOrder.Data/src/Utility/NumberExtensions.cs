/*
 * Rounds a double to digitsToDisplay significant digits; for example, 1234.5 with 2 gives 1200.
 * Zero returns early because Log10(0) is negative infinity.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using System;

    public static class NumberExtensions
    {
        public static double RoundTo(this double d, int digitsToDisplay)
        {
            if (d == 0)
                return 0;

            // e(0.0000x) -> e(0.0001)
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
            return scale * Math.Round(d / scale, digitsToDisplay);
        }
    }
}
