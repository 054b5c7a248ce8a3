// Stand-in for the DOTween package: its namespace is imported, nothing in it is called.
namespace DG.Tweening
{
    public enum Ease
    {
    }
}
