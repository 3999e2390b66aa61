/*
 * Treats a date as valid when its year alone falls in the inclusive range 1800–3000, so 1799 fails
 * and 3000 passes.
 */
using System;

namespace Galtenex.Common
{
    public class DateValidator
    {
        public const int MinValidYear = 1800;
        public const int MaxValidYear = 3000;

        public static bool IsValidDate(DateTime datetime)
        {
            return IsValidYear(datetime.Year);
        }

        public static bool IsValidYear(int year)
        {
            return year >= MinValidYear && year <= MaxValidYear;
        }
    }
}
