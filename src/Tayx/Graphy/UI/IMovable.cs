namespace Tayx.Graphy.UI
{
    /// <summary>   Interface for a movable UI object. </summary>
    public interface IMovable
    {
        /// <summary>   Sets new position. </summary>
        /// <param name="newModulePosition">    The new position. </param>
        void SetPosition(GraphyManager.ModulePosition newModulePosition);
    }
}
