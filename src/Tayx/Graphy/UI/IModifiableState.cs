namespace Tayx.Graphy.UI
{
    /// <summary>   Interface for a modifiable state. </summary>
    public interface IModifiableState
    {
        /// <summary>   Sets a state. </summary>
        /// <param name="newState">         State of the new. </param>
        /// <param name="silentUpdate">     True to silent update. </param>
        void SetState(GraphyManager.ModuleState newState, bool silentUpdate);
    }
}
