/*
 * Checks ParticlesEmitter.Create: a known preset becomes a child of the given object, at its
 * position, and a delayed Destroy removes it, while an unknown preset name gives null.
 */
using UnityEngine;
using Xunit;

public class ParticlesTests : GameTest
{
	[Fact]
	public void KnownPresetShowsUnderItsParentAndUnknownGivesNull()
	{
		GameObject parent = new GameObject("Parent");
		parent.transform.position = new Vector3(100, 200, 0);
		ParticlesEmitter spark = ParticlesEmitter.Create(parent, "help_spark");
		Assert.Same(parent.transform, spark.transform.parent);
		Assert.Equal(new Vector2(100, 200), (Vector2)spark.Position);
		spark.Destroy(0.5f);
		Host.Wait(1);
		// Unity's overloaded == makes a destroyed component equal null, which Assert.Null would
		// not see.
		Assert.True(spark == null);
		Assert.Null(ParticlesEmitter.Create(parent, "no_such_effect"));
	}
}
