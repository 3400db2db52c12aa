namespace Dorrilia.Addins.Excel.Selectors
{
    /// <summary>
    /// Generic state selection delegate
    /// </summary>
    /// <typeparam name="TSource">Source type</typeparam>
    /// <typeparam name="TViewModel">The resulting app state</typeparam>
    /// <param name="previousState">The previous state of the application</param>
    /// <returns>The newly transformed application state</returns>
    public delegate TViewModel Selector<TSource, TViewModel>(TSource previousState);
}
