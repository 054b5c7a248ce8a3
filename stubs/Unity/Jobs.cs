// Stand-in for Unity's job system and native collections: their namespaces are imported, nothing in them is called.
namespace Unity.Collections
{
    public enum Allocator
    {
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
    }
}
