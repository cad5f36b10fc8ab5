namespace Classes.Core.States
{
	/// <summary>
	/// A state of the game held by one controller in the scene, reached through the static Instance.
	/// </summary>
	public abstract class GameState<T> : SingletonBehaviour<T> where T : GameState<T>
	{
	}
}
