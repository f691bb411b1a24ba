/*
 * Checks two behaviours that span environments. One is the Record toggle in the Flock scene, with
 * a grid note held so there is sound to fade out and bring back. The other is the analytics entry
 * posted when Back leaves Dive for the Menu scene.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;

	public class EnvironmentTests : EngineTest
	{
		[Fact]
		public void RecordToggleRecordsThenSilencesStopsAndPlaysTheRecordingBack()
		{
			new Player().Start("Flock");
			Player.Wait(0.5f);
			Player.Pointer("down", 0, "Left Musical Grid", new Vector2(192f, 194f));
			Toggle record = GameObject.Find("Record").GetComponent<Toggle>();

			Player.Click("Record");
			Assert.True(Everyplay.IsRecording());
			Assert.NotNull(GameObject.Find("Recording UI/Record/On"));
			Assert.Null(GameObject.Find("Recording UI/Record/Off"));

			Player.Click("Record");
			// The toggle stays locked while the stop transition runs.
			Assert.False(record.interactable);
			int fadeStart = m_Blocks.Count;
			Player.Wait(0.6f);
			// The mix fades to silence over the 0.5 s transition, then back to the environment's level over another.
			Assert.True(Peak(m_Blocks.Skip(fadeStart + BlockAt(0.5)).Take(1)) < 0.01f);

			Assert.False(Everyplay.IsRecording());
			Assert.Contains("ANALYTICS: Recording Completed {}", m_Logs);
			Assert.True(record.interactable);
			Assert.NotNull(GameObject.Find("Recording UI/Record/Off"));
			Player.Wait(0.5f);
			int environmentStart = m_Blocks.Count;
			Player.Wait(0.2f);
			Assert.True(Peak(m_Blocks.Skip(environmentStart)) > 0.2f);
		}

		[Fact]
		public void LeavingAnEnvironmentPostsHowLongItWasPlayed()
		{
			new Player().Start("Dive");
			Player.Wait(2f);

			Player.Click("Back");
			Player.Wait(0.5f);

			string played = m_Logs.Single(log => log.StartsWith("ANALYTICS: Environment Played {Name=Dive, Duration="));
			// Takes the text after the last '=' and drops the brace, so "Duration=2.03}" gives
			// 2.03; the invariant culture reads '.' as the decimal point in any locale.
			float duration = float.Parse(played.Split('=').Last().TrimEnd('}'), CultureInfo.InvariantCulture);
			Assert.InRange(duration, 1.9f, 2.2f);
			Assert.Equal("Menu", Engine.ActiveSceneName);
		}
	}
}
