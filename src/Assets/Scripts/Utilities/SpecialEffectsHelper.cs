/*
 * Spawns particle effects and floating text effects at a position shifted along z by a depth
 * offset, and logs a warning instead of throwing when something fails. The single-string text call
 * wraps its string in a list and hands it to the list overload. That overload sets one string
 * directly, or starts a coroutine that shows each string in turn, waiting for the effect to start
 * and then finish playing before moving on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecialEffectsHelper : Singleton<SpecialEffectsHelper>
{	
	public SpecialEffectsHelper()
	{
	}
	
	public ParticleSystem instantiateParticle(ParticleSystem prefab, Vector3 position, float deltaDepth)
	{
		try
		{	
			if (prefab == null)
			{
				return null;
			}
			
			// Vector3 is a struct passed by value, so this shift changes only the local copy, not
			// the caller's vector.
			position.z += deltaDepth;
			
			ParticleSystem effect = Instantiate(prefab, position, Quaternion.identity) as ParticleSystem;
			
			// Schedules the spawned object for destruction once the prefab's start lifetime in
			// seconds has passed.
			Destroy(effect.gameObject, effect.startLifetime);
			
			return effect;
		}
		catch
		{
			Logging.LogWarning("[SpecialEffectsHelper] instantiateParticle dropped");
		}
		
		return null;
	}
	
	public void InstantiateText(Transform parent, TextSetter prefab_effect, Vector3 position, string text, float deltaDepth = 0f)
	{
		try
		{	
			List<string> texts = new List<string>();
			
			texts.Add(text);
			
			InstantiateText(parent, prefab_effect, position, texts, deltaDepth);
		}
		catch
		{
			Logging.LogWarning("[SpecialEffectsHelper] InstantiateText dropped");
		}
	}
	
	public void InstantiateText(Transform parent, TextSetter prefab_effect, Vector3 position, List<string> texts, float deltaDepth)
	{
		try
		{	
			if (parent == null || prefab_effect == null)
			{
				return;
			}
			
			position.z += deltaDepth;
			
			TextSetter effect = (TextSetter)Instantiate(prefab_effect);
			
			effect.Transform.parent = parent;
			
			effect.Transform.localPosition = position;
			
			// An empty list reaches texts[0], which throws; the catch below logs it and no text is
			// set.
			if(texts.Count > 1)
			{
				StartCoroutine(PlayTextFXAnim(effect, texts));
			}
			else
			{
				SetTextFXAnim(effect, texts[0]);
			}
		}
		catch
		{
			Logging.LogWarning("[SpecialEffectsHelper] InstantiateText dropped");
		}
	}
	
	void SetTextFXAnim(TextSetter effect, string text)
	{
		try
		{
			effect.SetText(text, string.Empty, string.Empty);
		}
		catch
		{
			Logging.LogWarning("[SpecialEffectsHelper] SetTextFXAnim dropped");
		}
	}
	
	/// <summary>
	/// Example: ["a","b"] shows "a", waits for that playback to finish, then starts a new coroutine
	/// that shows "b".
	/// </summary>
	IEnumerator PlayTextFXAnim(TextSetter effect, List<string> texts)
	{
		if(texts.Count > 0)
		{
			SetTextFXAnim(effect, texts[0]);
			
			// Removes from the caller's own list object, so that list shrinks as the strings are
			// shown.
			texts.Remove(texts[0]);
		}
		
		// Waits for playback to start first, so the not-yet-started state isn't mistaken for
		// finished.
		while(!effect.Playing)
		{
			yield return false;
		}
		
		while(effect.Playing)
		{
			yield return false;
		}
		
		if(texts.Count > 0)
		{
			StartCoroutine(PlayTextFXAnim(effect, texts));
		}
	}
}
