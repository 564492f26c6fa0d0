/*
 * Creates particle emitters from presets of the Particles section, loading that section from
 * Particles/particles on every call. An unknown preset is logged and gives null. Otherwise the
 * emitter is a new child of the parent, initialized from the preset, placed at the parent's
 * position with depth -0.5.
 */
using UnityEngine;

public class ParticlesEmitter : Sprite
{
	public static ParticlesEmitter Create(GameObject parent, string presetName)
	{
		SpritesCollection.LoadSectionFromFile("Particles/particles");
		SpritePreset preset = SpritesCollection.GetPreset("Particles", presetName);
		if (preset == null)
		{
			Logger.Message("No particles preset " + presetName);
			return null;
		}
		GameObject go = new GameObject(presetName);
		go.transform.parent = parent.transform;
		ParticlesEmitter emitter = go.AddComponent<ParticlesEmitter>();
		emitter.Initialize(preset);
		emitter.Position = parent.transform.position;
		emitter.Depth = -0.5f;
		return emitter;
	}
}
