/*
 * Starts the Menu scene and waits a second before each test, since xUnit builds a new instance per
 * test, then checks browsing, the turning sun and selecting an environment against the scene's
 * objects, sound source and logs.
 */
using System.Linq;
using Bird.Menu;
using UnityEngine;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;

	public class MenuTests : EngineTest
	{
		public MenuTests()
		{
			new Player().Start("Menu");
			Player.Wait(1f);
		}

		[Fact]
		public void BrowsingTurnsTheCubeAndSkyboxAndPlaysASound()
		{
			// The menu is already making sound within its first second.
			Assert.True(Peak(m_Blocks) > 0.1f);
			MenuSkyboxTransition skybox = Object.FindObjectOfType<MenuSkyboxTransition>();
			MenuSoundEffects soundEffects = Object.FindObjectOfType<MenuSoundEffects>();

			// Previous from the start plays no effect sound, where Next does.
			Player.Click("Previous");
			Assert.False(soundEffects.m_AudioSource.isPlaying);

			Player.Click("Next");
			Assert.True(soundEffects.m_AudioSource.isPlaying);
			Player.Wait(1f);

			Assert.Equal(Quaternion.AngleAxis(90f, Vector3.up), GameObject.Find("Cube").transform.rotation);
			Assert.Equal(0.5f, skybox.m_SkyboxMaterial.GetFloat("_Interpolation"));
			Assert.Equal(0.16f, skybox.m_SkyboxMaterial.GetFloat("_Offset"));

			Player.Click("Next");
			Player.Click("Next");
			Player.Wait(1f);
			Assert.Equal(Quaternion.AngleAxis(180f, Vector3.up), GameObject.Find("Cube").transform.rotation);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void TheSunTurnsAtItsSpeed()
		{
			Transform sun = GameObject.Find("Sun").transform;
			Vector3 from = sun.rotation * Vector3.right;
			Player.Wait(1f);

			// 10 degrees a second, give or take its variance of 2.
			Assert.InRange(Vector3.Angle(from, sun.rotation * Vector3.right), 8f, 12f);
		}

		[Fact]
		public void SelectingPostsTheEnvironmentAndTransitionsToIt()
		{
			// The Flock scene is registered so the transition has a scene to load; its marker
			// object shows that it did.
			Engine.RegisterScene("Flock", () => new GameObject("Flock Scene"));

			MenuSoundEffects soundEffects = Object.FindObjectOfType<MenuSoundEffects>();
			Player.Click("Next");
			Player.Wait(0.5f);
			Player.Click("Select");
			// Select is pressed twice, yet the analytics event is logged only once.
			Player.Click("Select");

			// The select sound plays out before the transition.
			Player.Wait(0.5f);
			// Half a second after Select the menu is still active with the sound playing; another
			// half second completes the switch.
			Assert.True(soundEffects.m_AudioSource.isPlaying);
			Assert.Equal("Menu", Engine.ActiveSceneName);
			Player.Wait(0.5f);

			Assert.Single(m_Logs.Where(log => log == "ANALYTICS: Environment Selected {Name=Flock}"));
			Assert.Empty(m_Errors);
			Assert.Equal("Flock", Engine.ActiveSceneName);
			Assert.NotNull(GameObject.Find("Flock Scene"));
			Assert.Null(GameObject.Find("Cube"));
		}
	}
}
