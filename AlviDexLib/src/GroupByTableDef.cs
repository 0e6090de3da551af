using System.Linq;

namespace AlviDexLib
{
    /// <summary>
    /// This object will contain a list of all the columns that should be created for the Group By table that is
    /// created from the CutList Table.
    /// </summary>
    public class GroupByTableDef
    {

    }
}
