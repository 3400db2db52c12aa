/*
 * Looks up resources across a list of ResourceManagers that starts with the shared resources and
 * grows as more are registered. Lookups walk the list from the most recently registered manager
 * back to the shared one, so later registrations override earlier ones for the same name.
 */
using Dorrilia.Office.ClientLibrary.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace Dorrilia.Office.ClientLibrary.Resources
{
  public static class ResourceHelper
  {
    private static ICollection<ResourceManager> _managers = new Collection<ResourceManager>
    {
      SharedResources.ResourceManager,
    };
    public static void RegisterResourceManager(ResourceManager manager)
    {
      if (manager == null)
      {
        throw new ArgumentNullException(nameof(manager));
      }

      _managers.Add(manager);
    }

    public static object GetObject(string name)
    {
      object resource = null;
      // Returns the first non-null object; if no manager has the name, the result is null.
      for (int i = _managers.Count - 1; i >= 0; i--)
      {
        resource = _managers.ElementAt(i).GetObject(name);
        if (resource != null)
        {
          return resource;
        }
      }

      return resource;
    }

    public static string GetString(string name)
    {
      string text = String.Empty;
      for (int i = _managers.Count - 1; i >= 0; i--)
      {
        text = _managers.ElementAt(i).GetString(name);
        // Empty strings are skipped just like missing ones, so an empty override falls through to
        // earlier managers. If every manager misses, the shared manager's own result is returned.
        if (!String.IsNullOrEmpty(text))
        {
          return text;
        }
      }

      return text;
    }

    public static string GetString<T>(Expression<Func<string>> property)
    {
      // Only the property's name is used as the key, so () => Strings.Title looks up "Title"; T
      // plays no part.
      var propertyInfo = (property.Body as MemberExpression).Member as PropertyInfo;
      if (propertyInfo == null)
      {
        throw new ArgumentException("The lambda expression 'property' should point to a valid Property");
      }

      return GetString(propertyInfo.Name);
    }
  }
}
