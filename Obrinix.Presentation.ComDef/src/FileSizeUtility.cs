/*
 * Formats byte counts as short MB, GB or TB labels, using units (1024 by default) as the step
 * between prefixes. SizeToString and SizeToStringWithTwoDecimals each pick a unit from the size of
 * one value. SizeStringFormat and SizeToStringOfDenominator build "part / whole" labels: they
 * format one value first, then write the other value in that same unit. ChangeUnit moves a unit
 * label up by one prefix. The class holds no state.
 */
namespace Obrinix.Presentation.ComDef
{
    using System;

    public static class FileSizeUtility
    {
        /// <summary>
        /// Returns "a / b unit", with both numbers at two decimals in the unit chosen for the
        /// larger value. For example, 536870912 and 2147483648 give "2.00 GB" for the larger value,
        /// then 0.5 for the smaller, so the result is "0.50 / 2.00 GB".
        /// </summary>
        public static string SizeStringFormat(double numeratorSize, double denominatorSize)
        {
            string result = "0.00 / 0.00 GB";
            double largerSize = (numeratorSize >= denominatorSize) ? numeratorSize : denominatorSize;
            double smallerSize = (numeratorSize <= denominatorSize) ? numeratorSize : denominatorSize;
            string largerLabel = SizeToStringWithTwoDecimals(largerSize, 1024.0);
            // Null comes back only for NaN input, because every comparison in the formatter fails.
            if (largerLabel == null)
            {
                return result;
            }
            // The label ends in a space and a two-letter unit, so the last two characters are the
            // unit and dropping the last three leaves only the number.
            string unit = largerLabel.Substring(largerLabel.Length - 2, 2);
            string largerNumber = largerLabel.Substring(0, largerLabel.Length - 3);
            string smallerNumber = string.Empty;
            double unitScale = 0.0;
            if (unit != null)
            {
                if (unit == "MB")
                {
                    unitScale = 1048576.0;
                }
                else if (unit == "GB")
                {
                    unitScale = 1073741824.0;
                }
                else if (unit == "TB")
                {
                    unitScale = 1099511627776.0;
                }
            }
            smallerNumber = string.Format("{0:N2}", smallerSize / unitScale);
            // The denominator decides the order: when it is the larger value, the smaller
            // numerator is written first; otherwise the numerator comes first.
            if (largerSize == denominatorSize)
            {
                result = string.Format("{0} / {1} {2}", smallerNumber, largerNumber, unit);
            }
            else
            {
                result = string.Format("{0} / {1} {2}", largerNumber, smallerNumber, unit);
            }
            return result;
        }

        /// <summary>
        /// Chooses MB below 1000 MB, GB below 1000 GB, and TB otherwise, with two decimals below
        /// 10, one below 100 and none from 100 up. For example, 1610612736 is 1536 MB, which is too
        /// large, so it becomes 1.5 GB and prints "1.50 GB".
        /// </summary>
        public static string SizeToString(double? size, double units = 1024.0)
        {
            if (size == null)
            {
                return null;
            }
            string unitStr = null;
            // Negative sizes, and sizes at or below the tiny threshold on the next branch, are
            // shown as zero.
            if (size < 0L)
            {
                unitStr = "0 MB";
            }
            else if (size <= 1.401298464324817E-45)
            {
                unitStr = "0 MB";
            }
            else if ((size / units) < 10.0)
            {
                unitStr = "0.01 MB";
            }
            else if (((size / units) / units) < 1.0)
            {
                // Between that floor and one MB, the rounded value uses default double formatting,
                // so 524288 bytes gives "0.5 MB" rather than "0.50 MB".
                double? nullable = new double?(Math.Round((size.Value / units) / units, 2));
                unitStr = nullable + " MB";
            }
            else if (((size / units) / units) < 1000.0)
            {
                if (((size / units) / units) < 10.0)
                {
                    unitStr = string.Format("{0:N2} MB", (size / units) / units);
                }
                else if (((size / units) / units) < 100.0)
                {
                    unitStr = string.Format("{0:N1} MB", (size / units) / units);
                }
                else
                {
                    unitStr = string.Format("{0:N0} MB", (size / units) / units);
                }
            }
            else if ((((size / units) / units) / units) < 1000.0)
            {
                if ((((size / units) / units) / units) < 10.0)
                {
                    unitStr = string.Format("{0:N2} GB", ((size / units) / units) / units);
                }
                else if ((((size / units) / units) / units) < 100.0)
                {
                    unitStr = string.Format("{0:N1} GB", ((size / units) / units) / units);
                }
                else
                {
                    unitStr = string.Format("{0:N0} GB", ((size / units) / units) / units);
                }
            }
            else if (((((size / units) / units) / units) / units) < 10.0)
            {
                unitStr = string.Format("{0:N2} TB", (((size / units) / units) / units) / units);
            }
            else if (((((size / units) / units) / units) / units) < 100.0)
            {
                unitStr = string.Format("{0:N1} TB", (((size / units) / units) / units) / units);
            }
            else
            {
                unitStr = string.Format("{0:N0} TB", (((size / units) / units) / units) / units);
            }
            return unitStr;
        }

        /// <summary>
        /// Formats the denominator with SizeToString, then writes the numerator in the same unit,
        /// applying the same decimal rule to the numerator's own size. For example, 314572800 over
        /// 2147483648 gives "2.00 GB" and 0.29296875 GB, so the result is "0.29 / 2.00 GB".
        /// </summary>
        public static string SizeToStringOfDenominator(double? molecular, double? denominator, double units = 1024.0)
        {
            if ((molecular == null) || (denominator == null))
            {
                return null;
            }
            string unitStr = null;
            unitStr = SizeToString(denominator, units);
            if (string.IsNullOrEmpty(unitStr))
            {
                return null;
            }
            // unitScale starts at units, so if it is unchanged after the checks, no unit text was
            // found and the method returns null.
            double unitScale = units;
            if (unitStr.ToUpper().Contains("TB"))
            {
                unitScale = units * units * units * units;
            }
            else if (unitStr.ToUpper().Contains("GB"))
            {
                unitScale = units * units * units;
            }
            else if (unitStr.ToUpper().Contains("MB"))
            {
                unitScale = units * units;
            }
            if (unitScale != units)
            {
                if ((molecular / unitScale) < 10.0)
                {
                    unitStr = string.Format("{0:N2}", molecular.Value / unitScale) + " / " + unitStr;
                    return unitStr;
                }
                if ((molecular / unitScale) < 100.0)
                {
                    unitStr = string.Format("{0:N1}", molecular.Value / unitScale) + " / " + unitStr;
                }
                else
                {
                    unitStr = string.Format("{0:N0}", molecular.Value / unitScale) + " / " + unitStr;
                }
                return unitStr;
            }
            return null;
        }

        /// <summary>
        /// Works like SizeToString but always uses two decimals, with wider ranges: MB below 100,
        /// GB below 10000, and TB beyond that. The sub-MB branch still uses default formatting.
        /// </summary>
        public static string SizeToStringWithTwoDecimals(double? size, double units = 1024.0)
        {
            if (size == null)
            {
                return null;
            }
            string unitStr = null;
            if (size < 0L)
            {
                unitStr = "0.00 MB";
            }
            else if (size <= 1.401298464324817E-45)
            {
                unitStr = "0.00 MB";
            }
            else if ((size / units) < 10.0)
            {
                unitStr = "0.01 MB";
            }
            else if (((size / units) / units) < 1.0)
            {
                double? nullable = new double?(Math.Round((size.Value / units) / units, 2));
                unitStr = nullable + " MB";
            }
            else if (((size / units) / units) < 100.0)
            {
                unitStr = string.Format("{0:N2} MB", (size / units) / units);
            }
            else if ((((size / units) / units) / units) < 10000.0)
            {
                unitStr = string.Format("{0:N2} GB", ((size / units) / units) / units);
            }
            else if (((((size / units) / units) / units) - 10000.0) >= 0L)
            {
                unitStr = string.Format("{0:N2} TB", (((size / units) / units) / units) / units);
            }
            return unitStr;
        }

        /// <summary>
        /// Moves a unit label up one step: MB becomes GB and GB becomes TB. TB, any other text and
        /// null are left unchanged.
        /// </summary>
        public static void ChangeUnit(ref string unitStr)
        {
            string str = unitStr;
            if (str != null)
            {
                if (!(str == "MB"))
                {
                    if (str == "GB")
                    {
                        unitStr = "TB";
                    }
                    return;
                }
                unitStr = "GB";
            }
        }
    }
}
