using Dorrilia.Spreadsheet.Excel.Cell.PeriodCells;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public static class CellToQUATAVIOValueConverter
  {
    /// <summary>
    /// Keyed by CellType cast to byte, the same byte the shown cells return from GetCellType, so
    /// that byte can be passed straight to Convert.
    /// </summary>
    private static Dictionary<byte, Func<object, object>> converterDictionary = new Dictionary<byte, Func<object, object>>();
    static CellToQUATAVIOValueConverter()
    {
      AddCell(CellType.Boolean, BooleanCell.ToDorriliaValue);
      AddCell(CellType.DateTime, DateTimeCell.ToDorriliaValue);
      AddCell(CellType.Number, NumberCell.ToDorriliaValue);
      AddCell(CellType.Text, TextCell.ToDorriliaValue);
      AddCell(CellType.Value, ValueCell.ToDorriliaValue);
      AddCell(CellType.Link, LinkCell.ToDorriliaValue);
      AddCell(CellType.Email, EmailCell.ToDorriliaValue);
      AddCell(CellType.PeriodWeek, PeriodWeekCell.ToDorriliaValue);
      AddCell(CellType.PeriodMonth, PeriodMonthCell.ToDorriliaValue);
      AddCell(CellType.PeriodQuarter, PeriodQuarterCell.ToDorriliaValue);
      AddCell(CellType.PeriodHalfYear, PeriodHalfYearCell.ToDorriliaValue);
      AddCell(CellType.PeriodYear, PeriodYearCell.ToDorriliaValue);
    }
    private static void AddCell(CellType type, Func<object, object> converter)
    {
      // A duplicate registration throws inside the static constructor, which makes every use of
      // the class fail with a TypeInitializationException.
      if (converterDictionary.ContainsKey((byte)type))
      {
        throw new Exception("This converter has been already added");
      }
      converterDictionary.Add((byte)type, converter);
    }
    public static object Convert(byte type, object value)
    {
      if (!converterDictionary.ContainsKey(type)) throw new Exception("Converter was not found");
      return converterDictionary[type].Invoke(value);
    }
  }
}
