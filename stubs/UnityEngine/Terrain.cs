// Stand-in for the Unity engine: Terrain (its material template only).
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public Material materialTemplate { get; set; }
    }
}
