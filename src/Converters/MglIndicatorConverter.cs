/*
 * Multi-value converter that yields a background brush: LightSteelBlue when the first value, a
 * flag, is true and the GameSignature in the second value has its EntryGUID in the HashSet<Guid>
 * given as the third, and Transparent in every other case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Converters
{
    public class MglIndicatorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A false flag returns at once, before the other two values are examined.
            if(!(bool)values[0])
            {
                return Brushes.Transparent;
            }

            GameSignature gameSignature = null;
            HashSet<Guid> knownGuids = null;

            if(values[1] != null)
            {
                gameSignature = values[1] as GameSignature;
            }

            if(values[2] != null)
            {
                knownGuids = values[2] as HashSet<Guid>;
            }

            // A second or third value that is null or of another type leaves its local null, which
            // falls through to Transparent rather than failing.
            if( knownGuids != null && gameSignature != null && knownGuids.Contains(gameSignature.EntryGUID))
            {
                return Brushes.LightSteelBlue;
            }

            return Brushes.Transparent;
        }

        /// <summary>
        /// One-way only, since a brush cannot be mapped back to the three inputs.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
