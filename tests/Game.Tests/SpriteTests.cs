/*
 * Covers the sprite toolkit apart from any one game. It checks a fading score number, timed
 * position changes along splines and how they hand over to a queued change, and spline evaluation
 * and tangents. It also checks region point insertion and hit testing, plus character and idle
 * animation loading.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Sprites, their animated changes, splines and regions.
public class SpriteTests : Match3Test
{
	/// <summary>
	/// Three points rising from (100, 100) to (200, 300) and back down to (300, 100).
	/// </summary>
	List<Vector3> Arch() { return new List<Vector3> { new Vector3(100, 100, 0), new Vector3(200, 300, 0), new Vector3(300, 100, 0) }; }

	[Fact]
	public void TheScoreNumberShowsWhileItsFadeWaits()
	{
		Open(0, 2);
		Fill();
		// (3,2) swapped down lines up four on the bottom row; (7,6) keeps the field from reshuffling.
		Set(7, 6, 1, 1, 1, 3, 2, 1, 3, 3, 2, 3);
		Tap(3, 1);
		Tap(3, 2);
		// Waits up to 30 frames for the score number to appear, then three more, during which its
		// fade is still waiting.
		for (int i = 0; i < 30 && GameObject.Find("Number20_sprite") == null; i++)
			Host.Frame();
		Host.Frames(3);
		Assert.Contains("Number20_sprite", Host.Show());
	}

	[Fact]
	public void SplineMovesKeepTheirTypeAndHandOnTheirEnd()
	{
		SpriteContainer cycled = SpriteContainer.Create(GameRoot.Instance.gameObject);
		SpriteContainer chained = SpriteContainer.Create(GameRoot.Instance.gameObject);
		SpriteContainer bounced = SpriteContainer.Create(GameRoot.Instance.gameObject);
		List<Vector3> path = Arch();
		cycled.ChangePosition(ref path, 0.5f, ChangeType.StartToEndCicled);
		bounced.ChangePosition(ref path, 0.5f, ChangeType.PingPong);
		ChangeKey curve = chained.ChangePosition(ref path, 0.5f, ChangeType.StartToEnd);
		// Queued behind the spline move: when that move's key is replaced, the container must
		// stand exactly at the spline's end (300, 100).
		chained.ChangePosition(new Vector3(300, 400, 0), 1, ChangeType.StartToEnd);
		for (int i = 0; i < 60 && chained.PositionKey == curve; i++)
			Host.Frame();
		Assert.Equal(new Vector3(300, 100, 0), chained.Position);
		Host.Frame();
		// The next move goes straight up to (300, 400), so x stays at 300.
		Assert.Equal(300f, chained.Position.x, 3);
		Host.Wait(3);
		// After 3 s, the cycled move is still running; the ping-pong one has ended.
		Assert.True(cycled.IsPositionChanged);
		Assert.False(bounced.IsPositionChanged);
	}

	[Fact]
	public void SplinesCloseAndTheirTangentsFollowTheCurve()
	{
		List<Vector3> points = Arch();
		NaturalCubicSpline open = new NaturalCubicSpline(ref points, false);
		// With three points the open spline has two cubics. Global parameter 0.75 is cubic 1 at
		// local 0.5, so a small step around that point gives the tangent's slope.
		Vector3 step = open.Eval(1, 0.51f) - open.Eval(1, 0.49f), tangent = open.Tangent(0.75f);
		Assert.Equal(step.y / step.x, tangent.y / tangent.x, 1);
		NaturalCubicSpline closed = new NaturalCubicSpline(ref points, true);
		Assert.Equal(3, closed.CubicCount);
		// Closing adds a third cubic, whose end returns to the first point.
		Assert.True((closed.Eval(2, 1) - points[0]).magnitude < 0.01f);
	}

	[Fact]
	public void AClosedRegionTakesNewPointsBeforeItsClosingOne()
	{
		Region region = new Region();
		region.Add(new Vector2(0, 0));
		region.Add(new Vector2(100, 0));
		region.Add(new Vector2(100, 100));
		// Once closed, the region repeats its first point at the end, and each later Add goes in
		// before that closing point.
		region.Ciled = true;
		region.Add(new Vector2(0, 100));
		Assert.Equal(new Vector2[] { new Vector2(0, 0), new Vector2(100, 0), new Vector2(100, 100), new Vector2(0, 100), new Vector2(0, 0) }, region.Points.ToArray());
		Assert.True(region.Inside(90, 50));
	}

	[Fact]
	public void MissingCharacterArtIsNoCharacterAndOneIdleLeavesTheOthers()
	{
		// A character with no art yields null rather than an empty character.
		Assert.Null(Character2D.Create(GameRoot.Instance.gameObject, "Nobody"));
		SpritesCollection.LoadSectionFromFile("anim_Robine");
		SpriteContainer idles = SpriteContainer.Create(GameRoot.Instance.gameObject);
		idles.Add("Robine", "Stay");
		idles.Add("Robine", "Hi");
		// Hiding one named animation in the container leaves the others visible.
		idles.SetVisible("Hi", false);
		Assert.True(idles.GetSprite("Stay").Visible);
	}
}
