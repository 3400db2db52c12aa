/*
 * A selectable custom text field that inserts the document's last refresh time. Running
 * FieldActionCommand counts the selection and raises FieldInserted with the field itself.
 * GetDisplayValue formats the refresh time held in the shared DocumentCache using the current
 * culture.
 */
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Events;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Office.Resources;
using ReactiveUI;
using System;
using System.Globalization;
using System.Windows.Input;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Office.ClientLibrary.UI.Controls.CustomFieldTextElements
{
  public class LastRefreshDateField : ReactiveObject, ICustomTextField
  {
    #region Fields
    private readonly DocumentCache documentCache;
    private int timesSelected;
    #endregion Fields

    #region Events
    public event CustomTextFieldEventHandler FieldInserted;
    #endregion Events
    #region Constructor


    public LastRefreshDateField(DocumentCache documentCache)
    {
      DisplayName = LocalisedResource.AddComponentTextLastRefreshDateOption;
      FieldName = "LastRefreshDate";
      FieldActionCommand = new RelayCommand(_ => OnFieldInserted(), _ => true);
      FieldType = CustomFieldTypes.LastRefreshDate;
      // The enum description for LastRefreshDate must be GUID text; otherwise Guid.Parse throws
      // and the field cannot be constructed.
      Reference = Guid.Parse(FieldType.GetDescription());
      this.documentCache = documentCache;
    }

    #endregion Constructor

    #region Properties

    public ICommand FieldActionCommand { get; set; }
    public Guid Reference { get; }
    public CustomFieldTypes FieldType { get; }
    public string FieldName { get; }
    public string DisplayName { get; }
    public int TimesSelected
    {
      get => timesSelected;
      set {
        this.RaiseAndSetIfChanged(ref timesSelected, value);
        // IsSelected is derived from this counter, so its change notice must be raised by hand for
        // bindings to update.
        this.RaisePropertyChanged(nameof(IsSelected));
      }
    }

    public bool IsSelected => TimesSelected > 0;
    #endregion Properties

    #region Public Methods

    public string GetDisplayValue()
    {
      return GetLastRefreshedDate();
    }

    private string GetLastRefreshedDate()
    {
      // The value is read from the cache on each call, so the text reflects the latest refresh
      // rather than the value at construction.
      return documentCache.LastRefreshedDate.ToString(GetFormattedDateString());
    }
    private string GetFormattedDateString()
    {
      var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
      // Time comes before date; under en-US this gives the pattern "h:mm tt M/d/yyyy".
      return $"{dateTimeFormat.ShortTimePattern} {dateTimeFormat.ShortDatePattern}";
    }

    #endregion Public Methods

    #region Protected Methods
    protected virtual void OnFieldInserted()
    {
      TimesSelected++;
      FieldInserted?.Invoke(this, new CustomTextFieldEventArgs(this));
    }

    #endregion Protected Methods
  }
}
