/*
 * Holds a fixed snapshot of an import's progress across connections and sheets: whether it covers
 * all connections, is running or was cancelled, which connection and sheet are current and out of
 * how many, a sheet position across the whole import, and the current step. Only the constructors
 * set values, with FirstImport stored in a backing field behind a private setter, and Equals
 * compares every field. A static helper turns an ImportStep into the status text to show for it.
 */
using System;

namespace Dorrilia.Addins.Excel.Import.States
{
    public class ImportState
    {

        private bool _firstImport = false;

        public bool FirstImport
        {
            get
            {
                return this._firstImport;
            }

            private set
            {
                this._firstImport = value;
            }
        }

        /// <summary>
        /// This constructor leaves every property at its type default, so all counts are zero, the
        /// flags are false and Step holds the enum's zero value, unlike the defaults of the other
        /// constructor.
        /// </summary>
        public ImportState() { }

        /// <summary>
        /// With no arguments, every count and current position is one except GlobalCurrentSheet,
        /// which is zero, and Step is ImportStep.None. Nothing checks that a current position stays
        /// within its total, so a current sheet of 4 with 3 sheets is stored as given.
        /// </summary>
        public ImportState(
            bool allConnections = false,
            bool running = false,
            bool cancelled = false,
            int connections = 1,
            int currentConnection = 1,
            int sheets = 1,
            int currentSheet = 1,
            int globalCurrentSheet = 0,
            int totalSheets = 1,
            ImportStep step = ImportStep.None,
            bool firstImport = false
            )
        {
            this.AllConnections = allConnections;
            this.Running = running;
            this.Cancelled = cancelled;
            this.Connections = connections;
            this.CurrentConnection = currentConnection;
            this.Sheets = sheets;
            this.CurrentSheet = currentSheet;
            this.GlobalCurrentSheet = globalCurrentSheet;
            this.TotalSheets = totalSheets;
            this.Step = step;
            this.FirstImport = firstImport;
        }

        public bool AllConnections { get; }
        public bool Running { get; }
        public bool Cancelled { get; }
        public int Connections { get; }
        public int CurrentConnection { get; }
        public int Sheets { get; }
        public int CurrentSheet { get; }
        public int GlobalCurrentSheet { get; }
        public int TotalSheets { get; }

        public ImportStep Step { get; }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ImportState);
        }

        public bool Equals(ImportState other)
        {
            if (other == null)
                return false;
            // Two states are equal only when all eleven values match, including FirstImport and
            // Step.
            return 
                    this.AllConnections == other.AllConnections &&
                    this.Running == other.Running &&
                    this.Cancelled == other.Cancelled &&                    
                    this.Connections == other.Connections &&
                    this.CurrentConnection == other.CurrentConnection &&
                    this.Sheets == other.Sheets &&
                    this.CurrentSheet == other.CurrentSheet &&
                    this.GlobalCurrentSheet == other.GlobalCurrentSheet &&
                    this.TotalSheets == other.TotalSheets &&
                    this.Step == other.Step &&
                    this.FirstImport == other.FirstImport
                    ;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static string GetImportStepLabels(ImportStep step)
        {
            // ImportStep.None and any other step without a case here give an empty string instead
            // of an exception, so callers receive blank text for it.
            switch (step)
            {
                case ImportStep.CallingServer:
                    return "Calling server...";
                case ImportStep.ProcessingResult:
                    return "Processing...";
                case ImportStep.InsertLabels:
                    return "Inserting labels...";
                case ImportStep.InsertValues:
                    return "Inserting values...";
                case ImportStep.InsertFormats:
                    return "Formatting data...";
                case ImportStep.Done:
                    return "Done";
                default: return string.Empty;
            }
        }
    }
}
