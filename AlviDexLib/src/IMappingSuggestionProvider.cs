using System.Threading;
using System.Threading.Tasks;

namespace AlviDexLib
{
    /// <summary>
    /// A source of mapping suggestions for the Mapping Wizard: the local heuristic or the
    /// dashboard.
    /// </summary>
    public interface IMappingSuggestionProvider
    {
        string Name { get; }
        Task<MappingSuggestion> SuggestAsync(MappingSuggestionRequest request, CancellationToken cancellationToken);
    }
}
