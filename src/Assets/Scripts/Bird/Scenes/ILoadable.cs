using System.Collections;

namespace Bird
{
	/// Something in a scene that loads as the scene is transitioned to, and unloads as it is left.
	public interface ILoadable
	{
		/// <summary>
		/// Each runs as a nested coroutine, and the transition waits for it to end.
		/// </summary>
		IEnumerator Load();
		IEnumerator Unload();
	}
}
