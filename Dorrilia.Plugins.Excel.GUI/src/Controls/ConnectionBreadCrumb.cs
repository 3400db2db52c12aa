/*
 * Shows a workspace/model/module/view path as one line of text and shortens it to fit the width it
 * is given. Changing any of the four path properties rebuilds the full `Loaf` text, stores its
 * untruncated width in `TextWidth` and invalidates the control. `MeasureOverride` then picks a
 * shortened form for the available width and keeps it in `_breadcrumb`. `OnRender` redraws that
 * cached text into `_bkgndDG`, so measure must run before render for the text to be current.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorrilia.Plugins.Excel.GUI.Controls
{
  [ExcludeFromCodeCoverage]
  public class ConnectionBreadCrumb : Control
  {
    /// <summary>
    /// Static, so once a presentation source has been found, the scale it reports is cached and
    /// reused by every instance.
    /// </summary>
    private static double? _dpi;
    /// <summary>
    /// Written by `MeasureOverride` and read by `RenderBkgnd`; stays empty until the first measure
    /// pass.
    /// </summary>
    private string _breadcrumb = string.Empty;
    /// <summary>
    /// Reopened on every render, so each call replaces its previous content instead of adding to
    /// it.
    /// </summary>
    private DrawingGroup _bkgndDG = new();

    #region CONSTRUCTORS

    public ConnectionBreadCrumb()
    {
    }

    #endregion CONSTRUCTORS

    #region DEPENDENCY PROPERTY (Properties that represent dependency properties, and events)

    public string Workspace
    {
      get => (string)this.GetValue(WorkspaceProperty);
      set => this.SetValue(WorkspaceProperty, value);
    }

    /// <summary>
    /// Workspace, Model, Module and View are registered the same way. Each defaults to empty, marks
    /// measure as dirty on change and runs `OnBreadCrumbChanged`.
    /// </summary>
    public static readonly DependencyProperty WorkspaceProperty =
        DependencyProperty.Register(nameof(Workspace), typeof(string), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnBreadCrumbChanged));

    public string Model
    {
      get => (string)this.GetValue(ModelProperty);
      set => this.SetValue(ModelProperty, value);
    }

    public static readonly DependencyProperty ModelProperty =
        DependencyProperty.Register(nameof(Model), typeof(string), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnBreadCrumbChanged));

    public string Module
    {
      get => (string)this.GetValue(ModuleProperty);
      set => this.SetValue(ModuleProperty, value);
    }

    public static readonly DependencyProperty ModuleProperty =
        DependencyProperty.Register(nameof(Module), typeof(string), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnBreadCrumbChanged));

    public string View
    {
      get => (string)this.GetValue(ViewProperty);
      set => this.SetValue(ViewProperty, value);
    }

    public static readonly DependencyProperty ViewProperty =
        DependencyProperty.Register(nameof(View), typeof(string), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure,
                OnBreadCrumbChanged));

    public double TextWidth
    {
      get => (double)this.GetValue(TextWidthProperty);
      set => this.SetValue(TextWidthProperty, value);
    }

    /// <summary>
    /// Set by `CalculateMaxWidth` to the width of the untruncated `Loaf` plus margin and padding. A
    /// change makes the parent measure again.
    /// </summary>
    public static readonly DependencyProperty TextWidthProperty =
        DependencyProperty.Register(nameof(TextWidth), typeof(double), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public string Loaf
    {
      get => (string)this.GetValue(LoafProperty);
      private set => this.SetValue(LoafProperty, value);
    }

    /// <summary>
    /// Read-only from outside. Only `BuildWholeLoafString` sets it, and no callback is attached to
    /// it.
    /// </summary>
    public static readonly DependencyProperty LoafProperty =
        DependencyProperty.Register(nameof(Loaf), typeof(string), typeof(ConnectionBreadCrumb),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

    #endregion DEPENDENCY PROPERTY (Properties that represent dependency properties, and events)

    public double PixelsPerDIP
    {
      get
      {
        // The first successful lookup fixes the value, so later DPI changes are not picked up.
        if (!_dpi.HasValue)
        {
          PresentationSource source = PresentationSource.FromVisual(this);
          if (source == null)
          {
            // While the control is not connected to a presentation source, 1 is returned without
            // caching, so a later call can still find the real scale.
            return 1d;
          }

          // M11 of the device transform is the horizontal scale, for example 1.5 at 144 DPI.
          _dpi = source.CompositionTarget.TransformToDevice.M11;
        }

        return _dpi.Value;
      }
    }

    #region --PUBLIC AND PROTECTED METHODS--

    #region DEPENDENCY PROPERTY CALLBACK METHODS

    private static void OnBreadCrumbChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Only instances of this class register this callback, so the early return is purely
      // defensive.
      if (d is not ConnectionBreadCrumb cbc) // Should not be possible.
      {
        return;
      }

      // This order matters: `CalculateMaxWidth` measures `Loaf`, so `Loaf` must be rebuilt first.
      cbc.BuildWholeLoafString();
      cbc.CalculateMaxWidth();
      cbc.InvalidateVisual();
    }
    #endregion DEPENDENCY PROPERTY CALLBACK METHODS

    #endregion --PUBLIC AND PROTECTED METHODS--

    #region --PRIVATE METHODS--

    private void BuildWholeLoafString()
    {
      // Without a view, the path has three segments; with one, it has four. Empty workspace, model
      // or module segments are shown as "..".
      if (string.IsNullOrEmpty(this.View))
      {
        // Example: Workspace "W", Model empty, Module "M" gives "W / .. / M".
        this.Loaf = $"{(string.IsNullOrEmpty(this.Workspace) ? ".." : this.Workspace)} / {(string.IsNullOrEmpty(this.Model) ? ".." : this.Model)} / {(string.IsNullOrEmpty(this.Module) ? ".." : this.Module)}";
      }
      else
      {
        this.Loaf = $"{(string.IsNullOrEmpty(this.Workspace) ? ".." : this.Workspace)} / {(string.IsNullOrEmpty(this.Model) ? ".." : this.Model)} / {(string.IsNullOrEmpty(this.Module) ? ".." : this.Module)} / {this.View}";
      }
    }

    private void CalculateMaxWidth()
    {
      FormattedText ft = new(this.Loaf, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
          new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
          this.Foreground, this.PixelsPerDIP);

      // Adds margin and padding to the measured text, unlike `MeasureOverride`, which adds padding
      // only.
      Size size = new(this.Margin.Left + this.Margin.Right + (this.Padding.Left + this.Padding.Right) + ft.Width,
          this.Margin.Top + this.Margin.Bottom + (this.Padding.Top + this.Padding.Bottom) + ft.Height);

      this.TextWidth = size.Width;
    }

    /// <summary>
    /// An infinite constraint width stays infinite after padding is subtracted, so every candidate
    /// fits and no truncation happens.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
      Rect innerBnds = new(0, 0, Math.Max(0d, constraint.Width - (this.Padding.Left + this.Padding.Right)),
          Math.Max(0d, constraint.Height - (this.Padding.Top + this.Padding.Bottom)));

      // The chosen text is cached here because `OnRender` draws `_breadcrumb`, not `Loaf`.
      string text = this._breadcrumb = this.BuildBreadcrumb(innerBnds);

      FormattedText ft = new(text, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
          new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
          this.Foreground, this.PixelsPerDIP);

      // The desired size is the chosen text plus padding, so it can be narrower than the
      // constraint.
      constraint = new Size(this.Padding.Left + ft.Width + this.Padding.Right,
          this.Padding.Top + ft.Height + this.Padding.Bottom);

      return constraint;
    }

    protected override Size ArrangeOverride(Size arrangeBounds) => base.ArrangeOverride(arrangeBounds);

    /// <summary>
    /// The drawing is rebuilt on each render so it reflects the current `_breadcrumb`, size and
    /// brushes.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
      this.RenderBkgnd();
      drawingContext.DrawDrawing(this._bkgndDG);
    }

    private void RenderBkgnd()
    {
      // `Open` clears the group's earlier content. The `finally` block's `Close` commits whatever
      // was drawn, even if an exception is thrown.
      DrawingContext dc = this._bkgndDG.Open();

      try
      {
        Rect innerBnds = new(this.Padding.Left, this.Padding.Top, Math.Max(0d, this.ActualWidth - (this.Padding.Left + this.Padding.Right)),
            Math.Max(0d, this.ActualHeight - (this.Padding.Top + this.Padding.Bottom)));

        // Text longer than the padded area is clipped rather than drawn over the padding.
        dc.PushClip(new RectangleGeometry(innerBnds));
        dc.DrawRectangle(this.Background, null, innerBnds); // Draw opaque background.

        FormattedText ft = new(this._breadcrumb, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
            new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
            this.Foreground, this.PixelsPerDIP);
        // The text is centred vertically on `ActualHeight`, not on the padded rectangle.
        dc.DrawText(ft, new Point(this.Padding.Left, (this.ActualHeight - ft.Height) / 2.0));
        // Pops the clip pushed above so nothing else drawn into `dc` inherits it.
        dc.Pop(); // Removes the last clip added.
      }
      finally
      {
        dc.Close();
      }
    }

    /// <summary>
    /// Tries forms from most to least abbreviated and uses a fixed pixels-per-DIP of 1.56 rather
    /// than `PixelsPerDIP`. A stage returns as soon as it had to shorten its segment, because the
    /// fuller forms after it cannot fit. If its segment fits whole, the next stage tries to reveal
    /// one more segment. The last stage's result is returned even if it still does not fit, and
    /// rendering clips it.
    /// </summary>
    private string BuildBreadcrumb(Rect innerBnds)
    {
      bool hasView = !string.IsNullOrEmpty(this.View);
      string breadcrumb = this.Loaf;
      bool truncatedHere = false;

      // First method of truncation!
      int offset = 0;
      // A view shorter than 5 characters skips this stage, leaving `breadcrumb` as `Loaf` for the
      // next stages to overwrite.
      if (hasView)
      {
        string truncatedView = this.View;
        while (truncatedView.Length >= 5)
        {
          breadcrumb = $".. / .. / .. / {truncatedView}";
          FormattedText testSize = new(breadcrumb, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
              new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
              this.Foreground, 1.56);

          if (testSize.Width <= innerBnds.Width)
          {
            break;
          }

          // The first cut keeps the length, replacing two characters with "..". Each later cut
          // drops one more. Example: "Quarterly" becomes "..arterly", "..rterly" and so on down to
          // "..rly". The loop stops on "..ly", and the last tested "..rly" form is returned even
          // though it did not fit.
          truncatedView = $"..{this.View.Substring(2 + offset)}";
          truncatedHere = true;
          offset++;
        }
      }

      if (truncatedHere)
      {
        return breadcrumb;
      }

      offset = 0;
      // Null is treated as empty, which skips the loop and falls through to the model stage.
      string truncatedModule = this.Module ?? string.Empty;
      while (truncatedModule.Length >= 2)
      {
        breadcrumb = hasView ? $".. / .. / {truncatedModule} / {this.View}" : $".. / .. / {truncatedModule}";
        FormattedText testSize = new(breadcrumb, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
            new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
            this.Foreground, 1.56);

        if (testSize.Width <= innerBnds.Width)
        {
          break;
        }

        // Stops once the whole module has been replaced. Example: with "Sales", the module shrinks
        // through "..les", "..es" and "..s" to "..", then 2 + 4 > 5 ends the loop.
        if (2 + offset > this.Module.Length)
        {
          break;
        }

        truncatedModule = $"..{this.Module.Substring(2 + offset)}";
        truncatedHere = true;
        offset++;
      }

      if (truncatedHere)
      {
        return breadcrumb;
      }

      offset = 0;
      string truncatedModel = this.Model ?? string.Empty;
      while (truncatedModel.Length >= 2)
      {
        // The module and view are shown in full here, because the previous stage found they fit.
        breadcrumb = hasView
            ? $".. / {truncatedModel} / {this.Module} / {this.View}"
            : $".. / {truncatedModel} / {this.Module}";
        FormattedText testSize = new(breadcrumb, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
            new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
            this.Foreground, 1.56);

        if (testSize.Width <= innerBnds.Width)
        {
          break;
        }

        if (2 + offset > this.Model.Length)
        {
          break;
        }

        truncatedModel = $"..{this.Model.Substring(2 + offset)}";
        truncatedHere = true;
        offset++;
      }

      if (truncatedHere)
      {
        return breadcrumb;
      }

      // The workspace stage never sets `truncatedHere`: whatever it last built, or the model
      // stage's text when Workspace is empty, is returned.
      offset = 0;
      string truncatedWorkspace = this.Workspace ?? string.Empty;
      while (truncatedWorkspace.Length >= 2)
      {
        breadcrumb = hasView
            ? $"{truncatedWorkspace} / {this.Model} / {this.Module} / {this.View}"
            : $"{truncatedWorkspace} / {this.Model} / {this.Module}";
        FormattedText testSize = new(breadcrumb, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
            new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize,
            this.Foreground, 1.56);

        if (testSize.Width <= innerBnds.Width)
        {
          break;
        }

        if (2 + offset > this.Workspace.Length)
        {
          break;
        }

        truncatedWorkspace = $"..{this.Workspace.Substring(2 + offset)}";
        offset++;
      }

      return breadcrumb;
    }

    #endregion --PRIVATE METHODS--
  }
}
