/*
 * Picks a border brush for a game from a two-value binding: its GameSignature and a map from
 * EntryGUID to color string. Brushes are parsed once per color string and kept in a static cache
 * shared by every instance; input it cannot use ends in FallbackColor or black.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Converters
{
   public class GameSignatureBorderBrushConverter : IMultiValueConverter
   {
      private static readonly Dictionary<string, Brush> BrushCache = new Dictionary<string, Brush>();

      private static readonly BrushConverter BrushConverter = new BrushConverter();

      public string FallbackColor { get; set; }

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         if (values.Length != 2)
         {
            return GetColor(FallbackColor);
         }

         if (values[0] is not GameSignature gameSignature || values[1] is not Dictionary<Guid, string> gameColors)
         {
            return GetColor(FallbackColor);
         }

         try
         {
            // A game missing from the map uses FallbackColor; one mapped to a null or empty color
            // is switched to FallbackColor inside GetColor.
            var color = gameColors.TryGetValue(gameSignature.EntryGUID, out var gameColor) ? gameColor : FallbackColor;

            var result = GetColor(color);

            return result;
         }
         catch (Exception)
         {
            return Brushes.Black;
         }
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      private Brush GetColor(string colorString)
      {
         Brush result;

         lock (BrushCache)
         {
            if (string.IsNullOrEmpty(colorString))
            {
               colorString = FallbackColor;
            }
            
            try
            {
               // Only parsed brushes are cached, so a bad string is parsed again and yields black
               // on each call; a null key, from an empty color with no FallbackColor set, throws
               // in the lookup and also yields black.
               if (!BrushCache.TryGetValue(colorString, out result))
               {
                  result = (SolidColorBrush)BrushConverter.ConvertFrom(colorString) ?? Brushes.Black;
                  BrushCache.TryAdd(colorString, result);
               }
            }
            catch (Exception)
            {
               result = Brushes.Black;
            }
         }

         return result;
      }
   }
}
