namespace Dorrilia.Office.BusinessLibrary.Data.DataPersistence
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Enums;
    using Utility;

    /// <summary>
    /// A class that is used to define all of the additional settings supplied at an individual view level
    /// </summary>
    [DataContract]
    public class ViewSettings
    {
        /// <summary>
        /// The view number associated with the current connection
        /// </summary>
        [Description("View Number")]
        [DataMember(IsRequired = false)]
        public int viewNo { get; set; }

        /// <summary>
        /// Use the add-in option of automatically fitting columns on update
        /// </summary>
        [Description("Use Add-In Options")]
        [DataMember(IsRequired = false)]
        public bool useAddinDefaultOptions { get; set; }

        /// <summary>
        /// Set to auto-fit columns on refresh
        /// </summary>
        [Description("AutoFit columns on update")]
        [DataMember(IsRequired = false)]
        public bool bestFitOnRefresh { get; set; }

        /// <summary>
        /// Set this to repeat the labels in the outer nested dimensions
        /// </summary>
        [Description("Repeat Labels in Outer Nested Dimensions")]
        [DataMember(IsRequired = false)]
        public bool repeatNestedIndices { get; set; }

        /// <summary>
        /// Preserve contents of data cells
        /// </summary>
        [Description("Preserve Formula Options")]
        [DataMember(IsRequired = false)]
        public PreserveFormulaInDataCells preserveFormulaInDataCells { get; set; }

        /// <summary>
        /// Remove rows and columns which become empty after an update
        /// </summary>
        [Description("Remove Deleted Rows and Columns")]
        [DataMember(IsRequired = false)]
        public bool removeDeletedItems { get; set; }

        /// <summary>
        /// The time at which the connection was made
        /// </summary>
        [Description("Time Stamp")]
        [DataMember(IsRequired = false)]
        public DateTime timeStamp { get; set; }

        /// <summary>
        /// Should a view be defined as read only
        /// </summary>
        [Description("Read-only View")]
        [DataMember(IsRequired = false)]
        public bool readOnlyFormat { get; set; }

        /// <summary>
        /// The flag referring to whether the formatting changes should be applied or not
        /// </summary>
        [Description("Apply Formatting to this View")]
        [DataMember(IsRequired = false, Name = "applyFormatting")]
        public bool? ApplyFormatting { get; set; }

        /// <summary>
        /// Should all of the pages reference a page item dynamically
        /// </summary>
        [Description("Dynamic All Pages")]
        [DataMember(IsRequired = false)]
        public bool dynamicAllPages { get; set; }

        /// <summary>
        /// The X Y coordinates of the top left point of the view
        /// </summary>
        [Description("Position")]
        [DataMember(IsRequired = false)]
        public XYCoordinates position { get; set; }

        /// <summary>
        /// Needs to be remapped due to remapping of sheet items
        /// </summary>
        [Description("View is Tagged for Remapping")]
        [DataMember(IsRequired = false)]
        public bool isTaggedForRemapping { get; set; }

        /// <summary>
        /// Should the pages be synchronised based on their dimension per slicer position
        /// </summary>
        [Description("Synchronise Page Order")]
        [DataMember(IsRequired = false)]
        public bool? SynchPages { get; set; }

        /// <summary>
        /// Gets the default values for the view settings
        /// </summary>
        /// <returns>An instance of <see cref="ViewSettings"/> with the values populated</returns>
        public static ViewSettings GetDefaults()
        {
            // Starting values for a new connection. Properties left out here keep the type
            // defaults: useAddinDefaultOptions and isTaggedForRemapping are false, timeStamp is
            // DateTime.MinValue and position is null, so callers should set them when they matter.
            // ApplyFormatting and SynchPages are nullable and are given explicit values so that
            // null never arrives from this path. Only bestFitOnRefresh, readOnlyFormat,
            // dynamicAllPages and SynchPages start out on. A new instance is returned on every
            // call, so callers may change it without affecting anyone else.
            return new ViewSettings
            {
                viewNo = 0,
                //set the bestFitOnRefresh on for new connections
                bestFitOnRefresh = true,
                //set the formatting off for new connections
                ApplyFormatting = false,
                repeatNestedIndices = false,
                preserveFormulaInDataCells = PreserveFormulaInDataCells.NONE,
                removeDeletedItems = false,

                //set the formatting as read only from new connections
                readOnlyFormat = true,
                dynamicAllPages = true,

                //set the page sync on for new connections
                SynchPages = true
            };
        }
    }
}
