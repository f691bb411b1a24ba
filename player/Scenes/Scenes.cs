/*
 * Registers every scene in one place by calling each scene class's Register in turn.
 */
namespace Bird.Player
{
	public static class Scenes
	{
		public static void Register()
		{
			MenuScene.Register();
			FormationScene.Register();
			FlowScene.Register();
			CircleScene.Register();
			DiveScene.Register();
			SkyScene.Register();
			FlockScene.Register();
		}
	}
}
