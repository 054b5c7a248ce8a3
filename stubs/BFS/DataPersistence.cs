// Stand-in for the maker's settings persistence namespace (BFS.DataPersistence.Settings): imported, nothing in it is called.
namespace BFS.DataPersistence.Settings
{
    public static class SettingsPersistence
    {
    }
}
