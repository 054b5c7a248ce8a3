// Stand-in for the maker's key input helper (BFSUtilities.LangInput): only aliased, nothing in it is called.
namespace BFSUtilities
{
    public static class LangInput
    {
    }
}
