/*
 * Reflection helpers that read an enum member's Description attribute and, in the other direction,
 * find the enum member whose description or name matches a given text.
 */
using System;
using System.ComponentModel;

namespace Dorrilia.Office.ClientLibrary.Helpers
{
  public static class EnumHelper
  {

    public static string GetDescription(this Enum enumType)
    {
      var fieldInfo = enumType.GetType().GetField(enumType.ToString());
      var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
      // Members without a Description attribute fall back to their identifier text.
      return attributes.Length > 0
        ? attributes[0].Description
        : enumType.ToString();
    }

    public static T GetValueFromDescription<T>(string description)
    {
      Type type = typeof(T);
      if (!type.IsEnum)
      {
        throw new InvalidOperationException();
      }

      foreach (var field in type.GetFields())
      {
        var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
        // A member with a description is matched only on that description, never on its name, and
        // members without one match on their name. The comparison ignores case through ToLower,
        // and the first match wins.
        if (attribute != null)
        {
          if (attribute.Description.ToLower().Equals(description.ToLower()))
            return (T)field.GetValue(null);
        }
        else
        {
          if (field.Name.ToLower().Equals(description.ToLower()))
            return (T)field.GetValue(null);
        }
      }

      throw new ArgumentException("Attribute not found against enumeration.", "Description");
    }
  }
}
