namespace Bird
{
	/// <summary>
	/// Found among the scene's MonoBehaviours, so implement it on a component.
	/// </summary>
	public interface ISceneTransitionResponder
	{
		/// Called once the scene is loaded and its ILoadables have loaded.
		void OnSceneTransitionComplete();
	}
}
