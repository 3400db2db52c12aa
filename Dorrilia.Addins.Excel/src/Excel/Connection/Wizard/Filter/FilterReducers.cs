/*
 * Reduces wizard filter actions into FilterState snapshots that hold the dimension lists, the
 * loaded members per dimension id, the selected members per dimension id and the members of
 * external dimensions. The reducer is a single delegate. It replaces a null state with the initial
 * state, then matches on the action type. Each handled case builds a new FilterState from the
 * previous one plus an anonymous object of changed values. Dictionaries are copied before they are
 * edited, so the dictionaries held by earlier states are not changed. Members must arrive through
 * GetMembersSuccessAction before SelectMemberAction can touch that dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter.States;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter
{
    public static class FilterReducers
    {
        /// <summary>
        /// Used in place of a null state: an empty dimension list and empty member dictionaries,
        /// with two null arguments and a false flag.
        /// </summary>
        public static FilterState InitialFilterState = new FilterState(new List<Dimension>(),
            null,
            new Dictionary<long, List<DimensionMember>>(),
            new Dictionary<long, List<DimensionMember>>(),
            null, false);

        public static Reducer<FilterState> FilterReducer = (previousState, action) =>
        {
            previousState = previousState ?? InitialFilterState;
            switch (action)
            {
                case GetDimensionsSuccessAction a:
                    // New dimensions make everything loaded for the old ones stale, so all three
                    // member dictionaries restart empty while both dimension lists are taken from
                    // the action.
                    return new FilterState(previousState,
                        new
                        {
                            a.dimensions,
                            MembersByDimensionId = new Dictionary<long, List<DimensionMember>>(),
                            SelectedMembersByDimensionId = new Dictionary<long, List<DimensionMember>>(),
                            a.externalDimensions,
                            ExternalMembersByDimensionId = new Dictionary<long, List<DimensionMember>>()
                        });
                // The loading flag is lowered once every dimension's members have loaded, and
                // again when a module is selected.
                case GetAllMembersSuccessAction _:
                    return new FilterState(previousState, new
                    {
                        isLoading = false
                    });
                case SelectModuleAction _:
                    return new FilterState(previousState, new
                    {
                        isLoading = false
                    });
                // Routes the loaded members by whether the dimension id is among the external
                // dimensions; a null external list sends every id to the regular dictionaries.
                case GetMembersSuccessAction b:
                    var nstate = new FilterState(previousState);
                    var dimId = b.DimensionId;
                    FilterState modifiedState = previousState;
                    var mbrsByDimsId = nstate.MembersByDimensionId;
                    var smbrsByDimsId = nstate.SelectedMembersByDimensionId;

                    if (nstate.ExternalDimensions != null && nstate.ExternalDimensions.ConvertAll(d => d.Id).Contains(dimId))
                    {
                        // Copied rather than edited in place so the previous state's dictionary
                        // stays as it was; a repeat load for the same id overwrites its entry.
                        var extMbrsDict =
                            nstate.ExternalMembersByDimensionId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);
                        if (!extMbrsDict.ContainsKey(dimId))
                            extMbrsDict.Add(dimId, b.Members);
                        else extMbrsDict[dimId] = b.Members;
                        modifiedState = new FilterState(previousState,
                            new
                            {
                                ExternalMembersByDimensionId = extMbrsDict
                            });
                    }
                    else
                    {
                        var mbrsDict = mbrsByDimsId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);
                        var smbrsDict = smbrsByDimsId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);
                        // A first load also selects every member, putting the same list object in
                        // both dictionaries; a reload replaces only the loaded members and keeps
                        // the existing selection. Example: dimension 5 first loads [a, b], so both
                        // maps hold [a, b]; a later load of [a, b, c] leaves the selection at [a,
                        // b].
                        if (!mbrsDict.ContainsKey(dimId))
                        {
                            mbrsDict.Add(dimId, b.Members);
                            smbrsDict.Add(dimId, b.Members);
                        }
                        else mbrsDict[dimId] = b.Members;

                        modifiedState = new FilterState(previousState,
                            new
                            {
                                MembersByDimensionId = mbrsDict,
                                SelectedMembersByDimensionId = smbrsDict
                            });
                    }

                    return modifiedState;
                // With a null connection this case does not match, and the default returns the
                // state unchanged.
                case ShowConnectionWizardAction c when c.Connection != null:
                {
                    var cnct = c.Connection;
                    // Dimensions are gathered page first, then column, then row; external
                    // dimensions and their members are left as they were.
                    var lstDims = new List<Dimension>();

                    lstDims.AddRange(cnct.PageDimensions.Select(dim => dim).ToList());
                    lstDims.AddRange(cnct.ColumnDimensions.Select(dim => dim).ToList());
                    lstDims.AddRange(cnct.RowDimensions.Select(dim => dim).ToList());

                    return new FilterState(previousState,
                        new
                        {
                            Dimensions = lstDims,
                            cnct.MembersByDimensionId,
                            cnct.SelectedMembersByDimensionId
                        }
                    );
                }
                case SelectMemberAction m:
                {
                    var mbrsByDim = previousState.MembersByDimensionId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);
                    var smbrsByDim = previousState.SelectedMembersByDimensionId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);

                    // Id names the dimension here, and MemberIds lists the members to add or
                    // remove.
                    var dimensionId = m.Id;
                    var selectedMbrsAction = m.MemberIds;
                    if (!smbrsByDim.ContainsKey(dimensionId))
                        smbrsByDim[dimensionId] = new List<DimensionMember>();

                    // The dimension must already have loaded members; the dictionary indexer
                    // throws KeyNotFoundException otherwise.
                    var mbrsByDimId = mbrsByDim[dimensionId];
                    // Works on a fresh list so the previous state's selection list is not
                    // modified.
                    var members = smbrsByDim[dimensionId].Select(m1 => m1).ToList();

                    if (m.Selected)
                    {
                        // Ids with no loaded member are ignored, and members already selected, as
                        // judged by MemberComparer, are not added twice. Example: with the
                        // selection at ordinals [3], selecting the members at ordinals 5 and 1
                        // gives [3, 5] and then [1, 3, 5].
                        selectedMbrsAction.ForEach(mid =>
                        {
                            var mbr = mbrsByDimId.Find(m1 => m1.Id.Equals(mid));
                            if (mbr != null && !members.Contains(mbr, new MemberComparer()))
                                members.Add(mbr);
                            members = members.OrderBy(m1 => m1.Ordinal).ToList();
                        });
                    }
                    else
                    {
                        // Deselection matches by Id only, so ids that are not in the selection
                        // change nothing.
                        members = members.Where(m1 => !selectedMbrsAction.Contains(m1.Id)).ToList();
                    }
                    // Sorting once more keeps the selection in Ordinal order after either branch.
                    smbrsByDim[dimensionId] = members.OrderBy(m1 => m1.Ordinal).ToList();


                    return new FilterState(previousState,
                        new
                        {
                            SelectedMembersByDimensionId = smbrsByDim
                        });
                }
                case SelectAllMembersAction ma:
                {
                    var mbrsByDim = previousState.MembersByDimensionId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);
                    var smbrsByDim = previousState.SelectedMembersByDimensionId.Select(x => x).ToDictionary(x => x.Key, x => x.Value);

                    var dimensionId = ma.DimensionId;
                    var selected = ma.Selected;
                    // The selection is cleared first, so deselecting and a null member list both
                    // leave it empty.
                    smbrsByDim[dimensionId] = new List<DimensionMember>();

                    // When this dimension has no loaded members, the cleared selection is kept.
                    if (mbrsByDim.ContainsKey(dimensionId))
                        if (selected)
                        {
                            if (!Equals(null, mbrsByDim[dimensionId]))
                            {
                                // Selecting all copies the loaded list, so later edits to the
                                // selection do not alter the loaded members.
                                smbrsByDim[dimensionId] = mbrsByDim[dimensionId]
                                    .Select(m => m).ToList();
                            }
                        }
                        else
                        {
                            smbrsByDim[dimensionId] = new List<DimensionMember>();
                        }

                    return new FilterState(previousState,
                        new
                        {
                            SelectedMembersByDimensionId = smbrsByDim
                        });
                }
                // Unrecognised actions return the state as it is, which is the initial state when
                // a null state came in.
                default:
                    return previousState;
            }
        };
    }
}
