namespace Dorrilia.Spreadsheet.Excel.Cell
{
    /// <summary>
    /// An <see cref="System.Enum"/> to represent the different types of cell available.
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// A base cell.
        /// </summary>
        None = 0x00,
        
        /// <summary>
        /// A reference cell.
        /// </summary>
        Reference = 0x0A,
        
        /// <summary>
        /// A boolean cell.
        /// </summary>
        Boolean = 0x14,

        /// <summary>
        /// A date time cell.
        /// </summary>
        DateTime = 0x1E,

        /// <summary>
        /// A formula cell.
        /// </summary>
        Formula = 0x28,
        
        /// <summary>
        /// An email cell.
        /// </summary>
        Email = 0x32,

        /// <summary>
        /// A link cell.
        /// </summary>
        Link = 0x3C,

        /// <summary>
        /// A number cell.
        /// </summary>
        Number = 0x46,

        /// <summary>
        /// A period cell.
        /// </summary>
        Period = 0x50,
        
        /// <summary>
        /// A period week cell.
        /// </summary>
        PeriodWeek = 0x51,
        
        /// <summary>
        /// A period month cell.
        /// </summary>
        PeriodMonth = 0x52,
        
        /// <summary>
        /// A period quarter cell.
        /// </summary>
        PeriodQuarter = 0x53,
        
        /// <summary>
        /// A period half year cell.
        /// </summary>
        PeriodHalfYear = 0x54,
        
        /// <summary>
        /// A period year cell.
        /// </summary>
        PeriodYear = 0x55,
        
        /// <summary>
        /// A text cell.
        /// </summary>
        Text = 0x5A,

        /// <summary>
        /// A value cell.
        /// </summary>
        Value = 0x64
    }
}
