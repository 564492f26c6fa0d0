/*
 * Tests sound behaviour from the main menu. Each test starts with a saved "tester" profile and a
 * restart. Covers the options window's sliders and step buttons, persistence of the volumes across
 * a restart, clamping, and how live sources follow volume changes. It also checks the step sound's
 * copy count and unknown sound names, by capturing Console output around the action.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
	public SoundTests()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Save();
		Restart();
		Host.Wait(1);
	}

	/// <summary>
	/// Looked up on every read, so it still finds the music source created after a Restart.
	/// </summary>
	AudioSource Music { get { return GameObject.Find("Music").GetComponent<AudioSource>(); } }

	void Press(string button)
	{
		WinButton b = GameObject.Find(button).GetComponent<WinButton>();
		// Clicks the centre of the button's active rectangle, which is offset from its Position.
		Host.Click(b.Position.x + b.ActiveRect.x + b.ActiveRect.width / 2, b.Position.y + b.ActiveRect.y + b.ActiveRect.height / 2);
		Host.Wait(0.5f);
	}

	/// <summary>
	/// A press and release on one spot, enough to set a slider to the clicked point.
	/// </summary>
	void Drag(float x, float y)
	{
		Host.Down(x, y);
		Host.Up(x, y);
	}

	[Fact]
	public void OptionsSetTheVolumesAndKeepThem()
	{
		Assert.True(Music.isPlaying);
		Press("OptionsButton");
		// The slider track starts at x 388 and is 240 px long, so 388 + 60 sets 0.25.
		Drag(388 + 240 * 0.25f, 461);
		Assert.Equal(0.25f, Music.volume, 3);
		// Each up or down step moves a volume by 0.1: 0.25 becomes 0.35, and the 0.75 sound
		// setting becomes 0.65.
		Press("MusicUpButton");
		Assert.Equal(0.35f, GameRoot.Profiles.CurrentMusicVolue, 3);
		Assert.Equal(0.35f, Music.volume, 3);
		Drag(388 + 240 * 0.75f, 400);
		Press("SoundDownButton");
		Assert.Equal(0.65f, GameRoot.Profiles.CurrentSoundVolue, 3);
		bool full = Screen.fullScreen;
		Press("FullScreenBotton");
		Assert.Equal(!full, Screen.fullScreen);
		Press("OkButton");
		Assert.Null(GameObject.Find("OptionsWindow"));

		// After Restart, the values come from the saved profile.
		Restart();
		Assert.Equal(0.35f, Music.volume, 3);
		Assert.Equal(0.65f, GameRoot.Profiles.CurrentSoundVolue, 3);
		Assert.Equal(!full, GameRoot.Profiles.CurrentFullScreen);
	}

	[Fact]
	public void CreditsOpenAndBackReturnsToOptions()
	{
		Press("OptionsButton");
		Press("CreditsButton");
		Host.Wait(1);
		Assert.NotNull(GameObject.Find("Credits"));
		Assert.Contains(GameRoot.Texts.GetString(50059), Host.Show());
		Press("BackButton");
		Assert.Null(GameObject.Find("Credits"));
		Press("MusicDownButton");
		// The new profile's music is at 0.5 here, so one step down reads 0.4.
		Assert.Equal(0.4f, GameRoot.Profiles.CurrentMusicVolue, 3);
	}

	[Fact]
	public void VolumesAreClampedAndFollowedByPlayingSounds()
	{
		GameRoot.SoundSystem.PlayMusick("fon_hidden");
		GameRoot.SoundSystem.PlayInterNoise("intershum_more");
		AudioSource effect = GameRoot.SoundSystem.PlaySound("levelend").GetComponent<AudioSource>();
		AudioSource noise = GameObject.Find("InterNoise").GetComponent<AudioSource>();
		Assert.True(effect.isPlaying && noise.isPlaying && Music.isPlaying);
		// Out-of-range settings are clamped: 1.5 gives effect volume 1, and −0.5 gives 0 for both
		// music and the inter-noise.
		GameRoot.Profiles.CurrentSoundVolue = 1.5f;
		GameRoot.Profiles.CurrentMusicVolue = -0.5f;
		Assert.Equal(1f, effect.volume);
		Assert.Equal(0f, Music.volume);
		Assert.Equal(0f, noise.volume);
		GameRoot.Profiles.CurrentMusicVolue = 0.3f;
		// The inter-noise follows the music volume, not the sound volume.
		Assert.Equal(0.3f, noise.volume, 3);
	}

	[Fact]
	public void AWalkPlaysItsStepSoundOneCopyAtATime()
	{
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		Press("PlayNewGameButton");
		Press("NoButton");
		Host.Wait(3);
		// Console output is restored before the assertions, so later output is not captured.
		Console.SetOut(stdout);
		Assert.NotNull(GameObject.Find("Map"));
		// The walk lasts about 1.5 s, the step sound 0.5 s: three steps one after another.
		Assert.Equal(3, Regex.Matches(log.ToString(), "sound: character_move").Count);
	}

	[Fact]
	public void UnknownSoundLogsAndStillEnds()
	{
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		bool ended = false;
		GameRoot.SoundSystem.PlaySound("nosuch").OnTime = delegate() { ended = true; };
		Console.SetOut(stdout);
		Assert.Contains("nosuch", log.ToString());
		// A missing sound logs its name but never goes through the normal "sound:" play log. Its
		// OnTime callback still fires on the next frame, so code waiting on it carries on.
		Assert.DoesNotContain("sound: nosuch", log.ToString());
		Host.Frame();
		Assert.True(ended);
	}
}
