namespace Bird.Player
{
	public static class Scenes
	{
		public static void Register()
		{
			MenuScene.Register();
			FlockScene.Register();
		}
	}
}
