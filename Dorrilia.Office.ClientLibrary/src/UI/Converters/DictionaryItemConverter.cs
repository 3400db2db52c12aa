/*
 * A multi-binding converter that looks up a dictionary entry by key and returns the named property
 * of that entry as a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorrilia.Office.ClientLibrary.UI.Converters
{
  /// <summary>
  /// Converter for displaying values of dictionarie's items.
  /// </summary>
  public class DictionaryItemConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Bindings pass the dictionary, the key and the property name as the first three values.
      // Missing or wrongly typed inputs, or an absent key, return Binding.DoNothing and leave the
      // target unchanged.
      if (values != null && values.Length >= 3)
      {
        var dictionary = values[0] as IDictionary;
        var key = values[1] as string;
        var property = values[2] as string;
        if (dictionary != null && key != null && property != null && dictionary.Contains(key))
        {
          var value = dictionary[key];
          var propInfo = value.GetType().GetProperty(property);
          if (propInfo != null)
          {
            return (string)propInfo.GetValue(value, null);
          }
          else
          {
            // An unknown property name yields the converter's type name instead of a value.
            return this.ToString();
          }
        }
      }
      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
