/*
 * Presents a module's line items as one pivot dimension. The module supplies Id, the line item
 * list supplies Count and one selectable child per item, and the object converts itself into a
 * Dimension of type LINEITEM. Children are built lazily, and each child's selection event moves
 * SelectedCount by one. Selected children, walked recursively, and the full line item list can
 * both be turned into DimensionMember records tagged with the module's Id.
 */
using Dorrilia.UI.ViewModels;
using Quatavio.Service.Client.BModel;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Interfaces;
using System;
using System.Linq;
using System.Windows.Input;

namespace Dorrilia.Addins.Excel.Classes
{
	public class ModulePivotObject : BaseViewModel, IPivotObject
	{
		private global::Quatavio.Service.Client.BModel.Module _module;
		private List<global::Quatavio.Service.Client.BModel.LineItem> _lineItems;
		private List<PivotObjectItem> _children;
		private int _selectedCount;

		public ICommand SelectAllCommand { get; }

		/// <summary>
		/// Copies Id, the fixed Name and Count into a new Dimension with Type "LINEITEM" and an
		/// empty Guid version. A null object, or any exception while building, yields null instead
		/// of throwing.
		/// </summary>
		public static explicit operator Dimension(ModulePivotObject obj)
		{
			if (obj == null)
			{
				return null;
			}

			try
            {
                Dimension dimension = new Quatavio.Service.Client.BModel.Dimension(obj.Id, obj.Name);
                {
					dimension.Size = obj.Count;
					dimension.Type = "LINEITEM";
					dimension.Version = Guid.Empty;
				};

				return dimension;
			}
			catch
			{
				return null;
			}
		}

		public global::Quatavio.Service.Client.BModel.Module Module
		{
			get { return this._module; }
			private set
			{
				if (this._module == value)
					return;
				_module = value;
				// Id follows the module, and becomes -1 when a set module is replaced by null. The
				// early return skips this when the same reference is assigned again.
				Id = _module == null ? -1 : _module.Id;
			}
		}
		public List<LineItem> LineItems
		{
			get { return this._lineItems; }
			private set
			{
				if (this._lineItems == value)
					return;
				this._lineItems = value;
				// SelectedCount restarts at the full count until selection events move it, so 12
				// line items give Count 12 and SelectedCount 12. A null list gives 0 for both.
				Count = LineItems == null ? 0 : LineItems.Count();

				SelectedCount = Count;
			}
		}

		public long Id { get; private set; }
		public string Name
		{
			get
			{
				return "Line Items";
			}
		}
		public int Count {get; private set;
		}

		public List<PivotObjectItem> Children
		{
			get
			{
				// The list is built once and cached. When LineItems is null the builder returns
				// null, nothing is cached, and every access tries again.
				if (this._children == null)
				{
					_children = BuildChildrenList();
				}

				return this._children;
			}
		}
		public List<DimensionMember> ChildrenAsMembers
		{
			get
			{
				// Every line item is converted, selected or not. MemberClassId is this object's
				// Id, so the members point back to the module.
				if (LineItems == null)
				{
					return new global::System.Collections.Generic.List<global::Quatavio.Service.Client.BModel.DimensionMember>();
				}

				return LineItems.Select(x => new DimensionMember()
				{
					Aggregate = false,
					Depth = 1,
					Id = x.Id,
					Label = null,
					LevelIndex = 0,
					MemberClassId = Id,
					Name = x.Name,
					Ordinal = 1,
					Parent = null,
					PropertiesIndexes = new List<decimal?>(),
					PropertiesValues = new List<string>(),
					Value = null
				}).ToList();
			}
		}
		/// <summary>
		/// Produces the same flat shape as ChildrenAsMembers: depth 1, ordinal 1, no parent and
		/// empty property lists. Null input returns null.
		/// </summary>
		public DimensionMember ConvertToDimensionMember(LineItem lineItem)
		{
			if (lineItem == null)
			{
				return null;
			}

			return new DimensionMember()
			{
				Aggregate = false,
				Depth = 1,
				Id = lineItem.Id,
				Label = null,
				LevelIndex = 0,
				MemberClassId = Id,
				Name = lineItem.Name,
				Ordinal = 1,
				Parent = null,
				PropertiesIndexes = new List<decimal?>(),
				PropertiesValues = new List<string>(),
				Value = null
			};
		}

		public List<DimensionMember> SelectedChildrenAsMembers
		{
			get
			{
				// Together with BuildSelectedChildList this walks the items depth first, adding
				// each selected item before the selected items beneath it.
				List<DimensionMember> retVal = new List<DimensionMember>();
                foreach (PivotObjectItem child in Children)
                {
                    if (child.Selected)
                    {
                        // Each DorriliaObject here must be a LineItem, as BuildChildrenList
                        // creates it; any other type fails the cast.
                        retVal.Add(ConvertToDimensionMember((LineItem) child.DorriliaObject));
                    }
					BuildSelectedChildList(child, retVal);
				}

				return retVal;
			}
		}

		public int SelectedCount
		{
			get { return this._selectedCount; }
			private set
			{
				if (this._selectedCount == value)
					return;
				this._selectedCount = value;
				this.RaisePropertyChangedEvent("SelectedCount");
			}
		}

		public bool ChildrenAreFiltered => false;
        public bool HasFilter
        {
            get { return false; }
        }

        /// <summary>
        /// Appends selected nested items and recurses further down. An item with a null or empty
        /// child list ends that branch.
        /// </summary>
        private void BuildSelectedChildList(PivotObjectItem item, List<DimensionMember> resultList)
        {
            if (item == null || item.Children == null || !item.Children.Any())
                return;

            foreach (PivotObjectItem child in item.Children)
            {
                if (child.Selected)
                {
                    resultList.Add(ConvertToDimensionMember((LineItem) child.DorriliaObject));
                }

				BuildSelectedChildList(child, resultList);
			}
		}

        public ModulePivotObject() : this(null, null)
        {

        }

		public ModulePivotObject(global::Quatavio.Service.Client.BModel.Module module, List<LineItem> lineItems)
		{
			Module = module;
			LineItems = lineItems;
		}

		/// <summary>
		/// Goes through the explicit conversion above, so the result can be null.
		/// </summary>
		public Dimension ToDimension()
		{
			return (Dimension) this;
		}

		private List<PivotObjectItem> BuildChildrenList()
		{
			if (LineItems == null)
			{
				return null;
			}

			return LineItems.Select(x =>
			{
				// The LineItem itself is stored as the item's payload, which
				// SelectedChildrenAsMembers casts back.
				PivotObjectItem item = new PivotObjectItem(x.Id, x.Name, x);
				item.OnSelectionChanged += new SelectionChangedEvent(pivotItem_SelectionChanged);
				return item;
			}).ToList();
		}

		/// <summary>
		/// Each change moves the count by exactly one, so deselecting two of 12 items leaves 10.
		/// The setter then raises the SelectedCount notification.
		/// </summary>
		public void pivotItem_SelectionChanged(object sender, bool newSelectionState)
		{
			if (newSelectionState)
				SelectedCount++;
			else
				SelectedCount--;
		}

		public void ClearFilter()
        {
        }

        public void BuildChildList()
        {
        }
    }
}
