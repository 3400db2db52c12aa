/*
 * A TextBlock that applies the PreviewTextAddedItem style to itself once initialized, and loads
 * the library's style dictionary into the application when the style cannot already be found.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorrilia.Office.ClientLibrary.UI.Controls
{
  /// <summary>
  /// Wrapper in order to simplify dynamic loading of styling resources
  /// </summary>
  public class PreviewAddedTextControl : TextBlock
  {
    public PreviewAddedTextControl()
    {
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      object resourceKey = TryFindResource("PreviewTextAddedItem");
      if (resourceKey != null)
      {
        Style = resourceKey as Style;
        return;
      }

      // The dictionary is merged into application resources, so later instances find the style on
      // their first lookup. Without an Application, no style is set.
      var uri = new Uri("/Dorrilia.Office.ClientLibrary;component/UI/NewStyles.xaml", UriKind.RelativeOrAbsolute);
      if (Application.Current != null)
      {
        Application.Current?.Resources.MergedDictionaries.Add(new ResourceDictionary
        {
          Source = uri
        });

        Style = FindResource("PreviewTextAddedItem") as Style;
      }
    }
  }
}
