using Dorrilia.CoreLib;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Registers and builds cells. Using user registered rules.
    /// </summary>
    public class CellFactory
    {
        /// <summary>
        /// Registered parsers keyed by cell type; the chain list below keeps their registration
        /// order, which the dictionary does not.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Try<ISheet, object, string, bool?, ICell>> ParsersQUATAVIO;
        private readonly ConcurrentDictionary<Type, Try<ISheet, object, string, string, bool?, ICell>> ParsersExcel;

        private readonly List<Type> ParsersQUATAVIOChain;
        private readonly List<Type> ParsersExcelChain;

        /// <summary>
        /// One lock guards both dictionary and chain updates so each pair stays in step.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Instansiates the factory
        /// </summary>
        public CellFactory()
        {
            ParsersQUATAVIO = new ConcurrentDictionary<Type, Try<ISheet, object, string, bool?, ICell>>();
            ParsersExcel = new ConcurrentDictionary<Type, Try<ISheet, object, string, string, bool?, ICell>>();

            ParsersQUATAVIOChain = new List<Type>();
            ParsersExcelChain = new List<Type>();
        }

        /// <summary>
        /// Checks if a type has a registration
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <returns></returns>
        public virtual bool HasRegistrationQUATAVIO<TCell>() where TCell : ICell
        {
            return ParsersQUATAVIO.ContainsKey(typeof(TCell));
        }

        /// <summary>
        /// Register a cell type for QUATAVIO cells; it is tried after the types registered before it.
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <param name="parser"></param>
        /// <returns></returns>
        public virtual IDisposable RegisterParser<TCell>(Try<ISheet, object, string, bool?, TCell> parser) where TCell : ICell
        {
            if (parser == null)
                throw new ArgumentNullException(nameof(parser));
            // Wraps the typed parser so it can be stored with an ICell out parameter.
            bool Parser(ISheet sheet, object value, string format, bool? isWritable, out ICell cell)
            {
                var ret = parser(sheet, value, format, isWritable, out var actual);
                cell = actual;
                return ret;
            }

            lock (_lock)
            {
                // A type can be registered once; it must be disposed before it is registered
                // again.
                if (ParsersQUATAVIO.ContainsKey(typeof(TCell)))
                {
                    throw new ArgumentException($@"{typeof(TCell).Name} has already been registered");
                }
                if (ParsersQUATAVIO.TryAdd(typeof(TCell), Parser))
                {
                    ParsersQUATAVIOChain.Add(typeof(TCell));
                }
            }

            // Disposing removes the registration; disposing twice is harmless, since the chain
            // entry is removed only when the dictionary entry was.
            return Disposable.Create(() =>
            {
                lock (_lock)
                {
                    if (ParsersQUATAVIO.TryRemove(typeof(TCell), out var _))
                    {
                        ParsersQUATAVIOChain.Remove((typeof(TCell)));
                    }
                }
            });
        }

        /// <summary>
        /// If instantiated for IBaseTextCell etc, will construct that as well.
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public virtual bool TryCreateCell<TCell>(ISheet sheet, object value, string format, bool? isWritable, out TCell cell)
            where TCell : class, ICell
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            // Interfaces have no parser of their own, so typed lookup refuses them; use the
            // untyped overload to search all parsers.
            if (typeof(TCell).IsInterface) throw new ArgumentException($@"{typeof(TCell).Name} is an interface, cannot construct it");

            cell = default;

            bool flag = TryCreateCellFailOnMiss(typeof(TCell), sheet, value, format, isWritable, out ICell actual);
            if (flag)
            {
                cell = (TCell)actual;
            }
            return flag;
        }

        /// <summary>
        /// If instantiated for ICell it will return the earliest registered cell that can handle the values.
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public virtual bool TryCreateCell(ISheet sheet, object value, string format, bool? isWritable, out ICell cell)
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            cell = default;
            List<Type> precedence;
            lock (_lock)
            {
                // A copy is iterated so parsers can register or unregister while the search runs
                // without changing the list under it.
                precedence = new List<Type>(ParsersQUATAVIOChain);
            }
            // Types are tried in registration order and the first parser returning true wins.
            foreach (var parser in precedence)
            {
                var flag = TryCreateCellFailOnMiss(parser, sheet, value, format, isWritable, out cell);
                if (flag) return true;
            }
            return false;
        }

        /// <summary>
        /// Try to create a specific cell type,
        /// edge case, requires cells for interface impl
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool TryCreateCell(Type cellType, ISheet sheet, object value, string format, bool? isWritable, out ICell cell)
        {
            cell = default;
            // An unregistered type falls back to trying every registered parser, so the cell
            // returned may be of another type.
            if (ParsersQUATAVIO.TryGetValue(cellType, out var parser))
            {
                return parser(sheet, value, format, isWritable, out cell);
            }
            return TryCreateCell(sheet, value, format, isWritable, out cell);
        }

        /// <summary>
        /// Specific instantiation, no interface parsing modules
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool TryCreateCellFailOnMiss(Type cellType, ISheet sheet, object value, string format, bool? isWritable, out ICell cell)
        {
            cell = default;
            if (ParsersQUATAVIO.TryGetValue(cellType, out var parser))
            {
                // Unlike the overload above, a missing registration returns false with a null
                // cell.
                return parser(sheet, value, format, isWritable, out cell);
            }
            return false;
        }
        
        
        /// <summary>
        /// Checks if a type has a registration
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <returns></returns>
        public virtual bool HasRegistrationExcel<TCell>() where TCell : ICell
        {
            return ParsersExcel.ContainsKey(typeof(TCell));
        }

        /// <summary>
        /// Register a cell type for Excel cells; it is tried after the types registered before it.
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <param name="parser"></param>
        /// <returns></returns>
        public virtual IDisposable RegisterParserExcel<TCell>(Try<ISheet, object, string, string, bool?, TCell> parser) where TCell : ICell
        {
            if (parser == null)
                throw new ArgumentNullException(nameof(parser));
            bool Parser(ISheet sheet, object value, string formula, string format, bool? isWritable, out ICell cell)
            {
                var ret = parser(sheet, value, formula, format, isWritable, out var actual);
                cell = actual;
                return ret;
            }
            lock (_lock)
            {
                // The Excel parsers follow the same once-only registration rule as the QUATAVIO ones.
                if (ParsersExcel.ContainsKey(typeof(TCell)))
                {
                    throw new ArgumentException($@"{typeof(TCell).Name} has already been registered");
                }
                if (ParsersExcel.TryAdd(typeof(TCell), Parser))
                {
                    ParsersExcelChain.Add(typeof(TCell));
                }
            }


            // Disposing removes only the Excel registration; a QUATAVIO registration for the same type
            // is left in place.
            return Disposable.Create(() =>
            {
                lock (_lock)
                {
                    if (ParsersExcel.TryRemove(typeof(TCell), out var _))
                    {
                        ParsersExcelChain.Remove((typeof(TCell)));
                    }
                }
            });
        }

        /// <summary>
        /// If instantiated for IBaseTextCell etc, will construct that as well.
        /// </summary>
        /// <typeparam name="TCell"></typeparam>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="formula"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public virtual bool TryCreateCellExcel<TCell>(ISheet sheet, object value, string formula, string format, bool? isWritable, out TCell cell)
            where TCell : class, ICell
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            if (typeof(TCell).IsInterface) throw new ArgumentException($@"{typeof(TCell).Name} is an interface, cannot construct it");

            cell = default;

            bool flag = TryCreateCellExcelFailOnMiss(typeof(TCell), sheet, value, formula, format, isWritable, out ICell actual);
            if (flag)
            {
                cell = (TCell)actual;
            }
            return flag;
        }

        /// <summary>
        /// If instantiated for ICell it will return the earliest registered cell that can handle the values.
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="formula"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public virtual bool TryCreateCellExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out ICell cell)
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            cell = default;
            List<Type> precedence;
            lock (_lock)
            {
                // The copy lets the search run outside the lock.
                precedence = new List<Type>(ParsersExcelChain);
            }
            foreach (var parser in precedence)
            {
                var flag = TryCreateCellExcelFailOnMiss(parser, sheet, value, formula, format, isWritable, out cell);
                if (flag) return true;
            }
            return false;
        }

        /// <summary>
        /// Try to create a specific cell type,
        /// edge case, requires cells for interface impl
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="formula"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool TryCreateCellExcel(Type cellType, ISheet sheet, object value, string formula, string format, bool? isWritable, out ICell cell)
        {
            cell = default;
            if (ParsersExcel.TryGetValue(cellType, out var parser))
            {
                return parser(sheet, value, formula, format, isWritable, out cell);
            }
            // When the type has no Excel parser, every registered Excel parser is tried in
            // registration order.
            return TryCreateCellExcel(sheet, value, formula, format, isWritable, out cell);
        }

        /// <summary>
        /// Specific instantiation, no interface parsing modules
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="sheet"></param>
        /// <param name="value"></param>
        /// <param name="formula"></param>
        /// <param name="format"></param>
        /// <param name="isWritable"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool TryCreateCellExcelFailOnMiss(Type cellType, ISheet sheet, object value, string formula, string format, bool? isWritable, out ICell cell)
        {
            cell = default;
            if (ParsersExcel.TryGetValue(cellType, out var parser))
            {
                return parser(sheet, value, formula, format, isWritable, out cell);
            }
            return false;
        }
    }
}
