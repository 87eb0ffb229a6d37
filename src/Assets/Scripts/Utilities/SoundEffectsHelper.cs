/*
 * Plays one-shot sound effects and one looping music track, with both mute settings stored in the
 * save manager. Music is also muted while an ad video plays. Both ad helpers report playback
 * through OnVideoPlayed, which records the flag and reapplies CorrectMuteMusic.
 */
using UnityEngine;

public class SoundEffectsHelper : Singleton<SoundEffectsHelper>
{
	private bool videoPlayed = false;
	private AudioSource musicSource;
	
	protected SoundEffectsHelper()
	{
	}
	
	void Awake()
	{
		try
		{			
			AdColonyHelper.OnVideoPlayed += OnVideoPlayed;
			VungleHelper.OnVideoPlayed += OnVideoPlayed;
		}
		catch
		{
			Logging.LogWarning("[SoundEffectsHelper] Awake dropped");
		}
	}
	
	public override void OnDestroy()
	{
		AdColonyHelper.OnVideoPlayed -= OnVideoPlayed;
		VungleHelper.OnVideoPlayed -= OnVideoPlayed;
		
		base.OnDestroy();
	}
	
	void OnVideoPlayed(bool played)
	{
		videoPlayed = played;
		
		CorrectMuteMusic();
	}
	
	public void MakeSound(AudioClip originalClip)
	{
		try
		{
			// Effects are skipped when no clip is given, when sounds are muted, or while a video
			// plays.
			if(originalClip && !SoundsIsMute() && !videoPlayed)
			{
				AudioSource.PlayClipAtPoint(originalClip, transform.position);
			}
		}
		catch
		{
			Logging.LogWarning("[SoundEffectsHelper] MakeSound dropped");
		}
	}
	
	public void MakeMusic(AudioClip originalClip)
	{
		try
		{
			// The music source is created on first use and reused afterwards.
			if(!musicSource)
			{	
				musicSource = gameObject.AddComponent<AudioSource>();
 
				musicSource.loop = true;
			}
			
			// Only a changed clip restarts playback, so calling again with the current clip keeps
			// it playing without a restart; passing null stops the music.
			if(musicSource.clip != originalClip)
			{
				musicSource.clip = originalClip;
				
				if(originalClip)
				{
					musicSource.Play();
				}
				else
				{
					musicSource.Stop();
				}
			}
			
			// Reapplies the stored mute setting, which also covers a source that was just created.
			MuteMusic(MusicIsMute());
		}
		catch
		{
			Logging.LogWarning("[SoundEffectsHelper] MakeMusic dropped");
		}
	}
	
	public bool MusicIsMute()
	{
		return Singleton<SaveManager>.Instance.MusicIsMuted;
	}
	
	public void MuteMusic(bool mute)
	{
		Singleton<SaveManager>.Instance.MusicIsMuted = mute;
		
		CorrectMuteMusic();
	}
	
	public void CheckMusic()
	{
		MuteMusic(!MusicIsMute());
	}

	public bool SoundsIsMute()
	{
		return Singleton<SaveManager>.Instance.SoundsIsMuted;
	}
	
	public void MuteSounds(bool mute)
	{
		Singleton<SaveManager>.Instance.SoundsIsMuted = mute;
	}
	
	public void CheckSounds()
	{
		MuteSounds(!SoundsIsMute());
	}
	
	public void CorrectMuteMusic()
	{
		if(musicSource)
		{
			musicSource.mute = MusicIsMute() || videoPlayed;
		}
	}
}
