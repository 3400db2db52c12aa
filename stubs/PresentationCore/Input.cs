// Stand-in for PresentationCore's input members the add-in's view models call (Mono only): the mouse's override cursor (kept; no
// window shows it) and the command manager's requery, raised to its handlers at once.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor();
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }

    public sealed class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }
}
