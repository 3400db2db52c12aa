// Stand-in for Microsoft.Office.Interop.PowerPoint: an in-memory PowerPoint (application, presentations,
// slides, shapes with tags, tables, text frames and charts) with the members the PowerPoint line calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSelectionType { ppSelectionNone, ppSelectionSlides, ppSelectionShapes, ppSelectionText }
    public enum PpPlaceholderType { ppPlaceholderMixed = -2, ppPlaceholderTitle = 1, ppPlaceholderBody = 2, ppPlaceholderChart = 8, ppPlaceholderTable = 12, ppPlaceholderObject = 7 }
    public enum PpSlideLayout { ppLayoutBlank = 12, ppLayoutText = 2, ppLayoutTitle = 1 }
    public enum XlLegendPosition { xlLegendPositionBottom = -4107, xlLegendPositionRight = -4152, xlLegendPositionTop = -4160 }
    public enum XlRowCol { xlColumns = 2, xlRows = 1 }
    public enum XlAxisType { xlCategory = 1, xlSeriesAxis = 3, xlValue = 2 }
    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }
    public enum XlAxisCrosses { xlAxisCrossesAutomatic = -4105, xlAxisCrossesMaximum = 2, xlAxisCrossesMinimum = 4 }

    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);

    /// <summary>Host actions (Presentations.Add/Open, Close, Selection.Select) raise the application events the add-in subscribes to.</summary>
    public class Application
    {
        public Application() { Presentations = new Presentations(this); }
        public string Version { get; set; } = "16.0";
        public Presentations Presentations { get; }
        public Presentation ActivePresentation => Presentations.Active;
        public DocumentWindow ActiveWindow => ActivePresentation?.Window;
        public Excel.ApplicationClass ChartDataExcel { get; } = new Excel.ApplicationClass();
        public event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange;
        public event EApplication_PresentationOpenEventHandler PresentationOpen;
        public event EApplication_WindowActivateEventHandler WindowActivate;
        internal void OnWindowSelectionChange(Selection selection) => WindowSelectionChange?.Invoke(selection);
        internal void OnPresentationOpen(Presentation presentation) => PresentationOpen?.Invoke(presentation);
        internal void OnWindowActivate(Presentation presentation) => WindowActivate?.Invoke(presentation, presentation.Window);
    }

    public class Presentations : IEnumerable
    {
        private readonly List<Presentation> _items = new List<Presentation>();
        /// <summary>The in-memory disk: presentations closed in this application, opened again by name.</summary>
        private readonly List<Presentation> _closed = new List<Presentation>();
        internal Presentations(Application application) { Application = application; }
        public Application Application { get; }
        internal Presentation Active { get; set; }
        public int Count => _items.Count;
        public Presentation this[int index] => _items[index - 1];
        /// <summary>
        /// WithWindow is ignored, so every new presentation gets a window and becomes active,
        /// whereas PowerPoint opens no window when it is msoFalse.
        /// </summary>
        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var presentation = new Presentation(Application) { Name = $"Presentation{_items.Count + 1}" };
            _items.Add(presentation);
            Activate(presentation);
            return presentation;
        }
        /// <summary>Opens the presentation last closed under that name, else a new empty one named after the file.</summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            // A name with no closed match gives a new empty presentation here, instead of the
            // error PowerPoint raises for a missing file; ReadOnly, Untitled and WithWindow are
            // ignored.
            var presentation = _closed.LastOrDefault(p => p.FullName == FileName) ?? new Presentation(Application) { Name = FileName };
            _closed.Remove(presentation);
            _items.Add(presentation);
            Application.OnPresentationOpen(presentation);
            Activate(presentation);
            return presentation;
        }
        internal void Remove(Presentation presentation)
        {
            _items.Remove(presentation);
            _closed.Add(presentation);
            if (Active == presentation) { Active = null; if (_items.Count > 0) Activate(_items.Last()); }
        }
        private void Activate(Presentation presentation) { Active = presentation; Application.OnWindowActivate(presentation); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Presentation
    {
        internal Presentation(Application application)
        {
            Application = application;
            Slides = new Slides(this);
            Window = new DocumentWindow(this);
        }
        public Application Application { get; }
        public string Name { get; set; }
        /// <summary>
        /// FullName equals Name here, while in PowerPoint Name is only the file name and FullName
        /// adds the path.
        /// </summary>
        public string FullName => Name;
        public Slides Slides { get; }
        public PageSetup PageSetup { get; } = new PageSetup();
        public DocumentWindow Window { get; }
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts { get; } = new Microsoft.Office.Core.CustomXMLParts();
        internal int NextSlideId = 256;
        /// <summary>
        /// Closing raises no PresentationClose event here, unlike PowerPoint.
        /// </summary>
        public void Close() => Application.Presentations.Remove(this);
    }

    public class PageSetup
    {
        public float SlideWidth { get; set; } = 960;
        public float SlideHeight { get; set; } = 540;
    }

    public class DocumentWindow
    {
        internal DocumentWindow(Presentation presentation) { Presentation = presentation; View = new View(presentation); Selection = new Selection(presentation.Application); }
        public Presentation Presentation { get; }
        public View View { get; }
        public Selection Selection { get; }
    }

    public class View
    {
        private readonly Presentation _presentation;
        internal View(Presentation presentation) { _presentation = presentation; }
        /// <summary>The slide shown: the one set by GotoSlide, else the first.</summary>
        public Slide Slide => _presentation.Slides.Count == 0 ? null : _presentation.Slides.Current ?? _presentation.Slides[1];
        public void GotoSlide(int index) => _presentation.Slides.Current = _presentation.Slides[index];
    }

    /// <summary>The host sets what is selected (shapes or slides) through Select.</summary>
    public class Selection
    {
        private readonly Application _application;
        internal Selection(Application application) { _application = application; }
        public PpSelectionType Type { get; private set; }
        public ShapeRange ShapeRange { get; private set; } = new ShapeRange(new List<Shape>());
        public bool IsEmpty => Type == PpSelectionType.ppSelectionNone;
        public void Select(params Shape[] shapes)
        {
            ShapeRange = new ShapeRange(shapes.ToList());
            Type = shapes.Length == 0 ? PpSelectionType.ppSelectionNone : PpSelectionType.ppSelectionShapes;
            _application.OnWindowSelectionChange(this);
        }
        public void Unselect() => Select();
    }

    public class ShapeRange : IEnumerable
    {
        private readonly List<Shape> _shapes;
        internal ShapeRange(List<Shape> shapes) { _shapes = shapes; }
        public int Count => _shapes.Count;
        public Shape this[object index] => _shapes[Convert.ToInt32(index) - 1];
        public IEnumerator GetEnumerator() => _shapes.GetEnumerator();
    }

    public class Slides : IEnumerable
    {
        private readonly List<Slide> _slides = new List<Slide>();
        private readonly Presentation _presentation;
        internal Slides(Presentation presentation) { _presentation = presentation; }
        internal Slide Current { get; set; }
        public int Count => _slides.Count;
        public Slide this[int index] => _slides[index - 1];
        /// <summary>
        /// Layout is ignored, so the slide starts with no placeholders, and an Index outside 1 to
        /// Count + 1 is clamped into range, where PowerPoint raises an error.
        /// </summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            var slide = new Slide(_presentation, _presentation.NextSlideId++);
            _slides.Insert(Math.Min(Math.Max(Index - 1, 0), _slides.Count), slide);
            return slide;
        }
        public Slide FindBySlideID(int SlideID) => _slides.First(s => s.SlideID == SlideID);
        internal int IndexOf(Slide slide) => _slides.IndexOf(slide) + 1;
        public IEnumerator GetEnumerator() => _slides.GetEnumerator();
    }

    public class Slide
    {
        internal Slide(Presentation presentation, int id)
        {
            Presentation = presentation;
            SlideID = id;
            Shapes = new Shapes(this);
        }
        internal Presentation Presentation { get; }
        public Application Application => Presentation.Application;
        public object Parent => Presentation;
        public int SlideID { get; }
        public string Name => $"Slide{SlideID}";
        public int SlideIndex => Presentation.Slides.IndexOf(this);
        public int SlideNumber => SlideIndex;
        public Shapes Shapes { get; }
        public Tags Tags { get; } = new Tags();
    }

    public class Shapes : IEnumerable
    {
        private readonly List<Shape> _shapes = new List<Shape>();
        private readonly Slide _slide;
        private int _nextId = 2;
        internal Shapes(Slide slide) { _slide = slide; }
        public int Count => _shapes.Count;
        public Shape this[object index] => index is string name ? _shapes.First(s => s.Name == name) : _shapes[Convert.ToInt32(index) - 1];

        private Shape New(MsoShapeType type, string name, float left, float top, float width, float height)
        {
            var shape = new Shape(_slide, _nextId++, type) { Left = left, Top = top, Width = width, Height = height };
            shape.Name = $"{name} {shape.Id}";
            _shapes.Add(shape);
            return shape;
        }

        /// <summary>-1 for a position or size means "default", as in PowerPoint.</summary>
        public Shape AddTable(int NumRows, int NumColumns, float Left = -1, float Top = -1, float Width = -1, float Height = -1)
        {
            var shape = New(MsoShapeType.msoTable, "Table", Left < 0 ? 66 : Left, Top < 0 ? 100 : Top, Width < 0 ? 828 : Width, Height < 0 ? 40 * NumRows : Height);
            shape.Table = new Table(NumRows, NumColumns);
            return shape;
        }

        /// <summary>
        /// Orientation is ignored here, while PowerPoint lays the text out in that direction.
        /// </summary>
        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
            => New(MsoShapeType.msoTextBox, "TextBox", Left, Top, Width, Height);

        public Shape AddChart(XlChartType Type = XlChartType.xlColumnClustered, float Left = -1, float Top = -1, float Width = -1, float Height = -1)
        {
            var shape = New(MsoShapeType.msoChart, "Chart", Left < 0 ? 120 : Left, Top < 0 ? 90 : Top, Width < 0 ? 720 : Width, Height < 0 ? 405 : Height);
            shape.Chart = new Chart(shape, Type, _slide.Application.ChartDataExcel);
            return shape;
        }

        internal void Remove(Shape shape) => _shapes.Remove(shape);
        public IEnumerator GetEnumerator() => _shapes.GetEnumerator();
    }

    public class Shape
    {
        internal Shape(Slide slide, int id, MsoShapeType type) { Parent = slide; Id = id; Type = type; }
        internal Shape() { }
        public object Parent { get; }
        public int Id { get; }
        public string Name { get; set; }
        public MsoShapeType Type { get; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public Tags Tags { get; } = new Tags();
        public TextFrame TextFrame { get; } = new TextFrame();
        public FillFormat Fill { get; } = new FillFormat();
        public Table Table { get; internal set; }
        public Chart Chart { get; internal set; }
        public MsoTriState HasTable => Table != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public MsoTriState HasChart => Chart != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        /// <summary>
        /// Only text box shapes report a text frame here, while in PowerPoint AutoShapes and
        /// placeholders have one as well.
        /// </summary>
        public MsoTriState HasTextFrame => Type == MsoShapeType.msoTextBox ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        /// <summary>
        /// Every shape counts as not a placeholder here, while PowerPoint returns the format for
        /// placeholder shapes and throws only for others.
        /// </summary>
        public PlaceholderFormat PlaceholderFormat => throw new ArgumentException("This shape is not a placeholder.");
        public void Delete() => (Parent as Slide)?.Shapes.Remove(this);
        /// <summary>
        /// This always replaces the current selection, while PowerPoint's Select takes a Replace
        /// argument that can add to it.
        /// </summary>
        public void Select() => (Parent as Slide)?.Presentation.Window.Selection.Select(this);
    }

    public class PlaceholderFormat
    {
        public PpPlaceholderType Type { get; set; }
        public MsoShapeType ContainedType { get; set; }
    }

    /// <summary>Name/value pairs kept on a shape; names are stored upper-cased, as PowerPoint does.</summary>
    public class Tags
    {
        private readonly List<KeyValuePair<string, string>> _tags = new List<KeyValuePair<string, string>>();
        public int Count => _tags.Count;
        public string Name(int Index) => _tags[Index - 1].Key;
        public string Value(int Index) => _tags[Index - 1].Value;
        public string this[string Name] => _tags.FirstOrDefault(t => t.Key == Name.ToUpperInvariant()).Value ?? string.Empty;
        public void Add(string Name, string Value)
        {
            Delete(Name);
            _tags.Add(new KeyValuePair<string, string>(Name.ToUpperInvariant(), Value));
        }
        public void Delete(string Name) => _tags.RemoveAll(t => t.Key == Name.ToUpperInvariant());
    }

    public class TextFrame
    {
        public TextRange TextRange { get; } = new TextRange();
        public MsoTriState HasText => string.IsNullOrEmpty(TextRange.Text) ? MsoTriState.msoFalse : MsoTriState.msoTrue;
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
    }

    public class TextRange
    {
        public string Text { get; set; } = string.Empty;
        public Font Font { get; } = new Font();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public int Length => Text.Length;
    }

    public class ParagraphFormat
    {
        public PpParagraphAlignment Alignment { get; set; } = PpParagraphAlignment.ppAlignLeft;
    }

    public enum PpParagraphAlignment { ppAlignLeft = 1, ppAlignCenter = 2, ppAlignRight = 3, ppAlignJustify = 4 }

    public class Font
    {
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Italic { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Underline { get; set; } = MsoTriState.msoFalse;
        public float Size { get; set; } = 18;
        public string Name { get; set; } = "Calibri";
        public ColorFormat Color { get; } = new ColorFormat();
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class FillFormat
    {
        public MsoFillType Type { get; set; } = MsoFillType.msoFillSolid;
        public ColorFormat BackColor { get; set; } = new ColorFormat();
        public ColorFormat ForeColor { get; set; } = new ColorFormat();
    }

    public class Table
    {
        private readonly List<List<Cell>> _cells = new List<List<Cell>>();
        internal Table(int rows, int columns)
        {
            Rows = new Rows(this);
            Columns = new Columns(this);
            for (int c = 0; c < columns; c++) Columns.Items.Add(new Column(this));
            for (int r = 0; r < rows; r++) InsertRow(r);
        }
        public Rows Rows { get; }
        public Columns Columns { get; }
        public string Style { get; private set; }
        public Cell Cell(int Row, int Column) => _cells[Row - 1][Column - 1];
        /// <summary>
        /// Only the ID is stored and no formatting changes here, while in PowerPoint the style's
        /// formatting is applied and Style returns a TableStyle object rather than a string.
        /// </summary>
        public void ApplyStyle(string StyleID = "", bool SaveFormatting = false) => Style = StyleID;

        internal void InsertRow(int index)
        {
            _cells.Insert(index, Enumerable.Range(0, Columns.Count).Select(i => new Cell()).ToList());
            Rows.Items.Insert(index, new Row(this));
        }
        internal void DeleteRow(Row row) { _cells.RemoveAt(Rows.Items.IndexOf(row)); Rows.Items.Remove(row); }
        internal void InsertColumn(int index)
        {
            _cells.ForEach(r => r.Insert(index, new Cell()));
            Columns.Items.Insert(index, new Column(this));
        }
        internal void DeleteColumn(Column column)
        {
            var index = Columns.Items.IndexOf(column);
            _cells.ForEach(r => r.RemoveAt(index));
            Columns.Items.Remove(column);
        }
    }

    public class Cell
    {
        public Shape Shape { get; } = new Shape();
    }

    public class Rows : IEnumerable
    {
        private readonly Table _table;
        internal readonly List<Row> Items = new List<Row>();
        internal Rows(Table table) { _table = table; }
        public int Count => Items.Count;
        public Row this[int index] => Items[index - 1];
        /// <summary>BeforeRow -1 appends at the end.</summary>
        public Row Add(int BeforeRow = -1)
        {
            var index = BeforeRow < 1 ? Items.Count : BeforeRow - 1;
            _table.InsertRow(index);
            return Items[index];
        }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Row
    {
        private readonly Table _table;
        internal Row(Table table) { _table = table; }
        public float Height { get; set; } = 20;
        public void Delete() => _table.DeleteRow(this);
    }

    public class Columns : IEnumerable
    {
        private readonly Table _table;
        internal readonly List<Column> Items = new List<Column>();
        internal Columns(Table table) { _table = table; }
        public int Count => Items.Count;
        public Column this[int index] => Items[index - 1];
        public Column Add(int BeforeColumn = -1)
        {
            var index = BeforeColumn < 1 ? Items.Count : BeforeColumn - 1;
            _table.InsertColumn(index);
            return Items[index];
        }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Column
    {
        private readonly Table _table;
        internal Column(Table table) { _table = table; }
        public float Width { get; set; } = 100;
        public void Delete() => _table.DeleteColumn(this);
    }
}
