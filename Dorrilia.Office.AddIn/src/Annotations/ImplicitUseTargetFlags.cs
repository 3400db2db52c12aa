/*
 * Implicit-use target flags; WithMembers combines Itself and Members into 3.
 */
using System;

namespace Dorrilia.Office.AddIn.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
