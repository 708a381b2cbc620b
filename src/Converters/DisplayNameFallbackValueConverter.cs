/*
 * Converts a bound GameSignature to the text to show: its DisplayName, or its GameTitle when
 * DisplayName is null or empty; any other value, null included, gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Converters
{
   public class DisplayNameFallbackValueConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         var result = string.Empty;

         if (value is GameSignature gameSignature)
         {
            result = string.IsNullOrEmpty(gameSignature.DisplayName)
                        ? gameSignature.GameTitle
                        : gameSignature.DisplayName;
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // One-way only; a binding that writes back throws here.
         throw new NotSupportedException();
      }
   }
}
