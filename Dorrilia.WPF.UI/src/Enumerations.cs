namespace Dorrilia.WPF.UI
{
    /// <summary>
    /// Button sets of the message dialogs.
    /// </summary>
    public enum DorriliaButton
    {
        OK,
        Cancel,
        OKCancel,
        OKContinue,
        YesNoCancel,
        YesNo
    }

    public enum MessageBoxButton
    {
        OK,
        Cancel,
        OKCancel,
        OKContinue,
        YesNoCancel,
        YesNo
    }
}
