using UnityEngine;
using System.Collections;

/// <summary>
/// The sound manager, reached as So.und: one-shot effects, the looping gunfire clips kept by
/// resource path, and the background music. Effects play only while Player.ifSoundOn is set; the
/// callers check ifMusicOn before they start the music.
/// </summary>
public class So : MonoBehaviour {
	public static So und;
	public bool isInWar;
	
	private AudioSource musicSource;
	private AudioSource effectSource;
	private Hashtable myAudioSourceHashtable = new Hashtable();
	
	void Awake() {
		und = this;
		musicSource = gameObject.AddComponent<AudioSource>();
		effectSource = gameObject.AddComponent<AudioSource>();
	}
	
	void OnDestroy() {
		und = null;
	}
	
	public void playSound(AudioClip clip) {
		if(clip != null && Player._instance.ifSoundOn) {
			effectSource.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// The battle is seen side-on from one camera, so the position does not change the sound.
	/// </summary>
	public void playSound(AudioClip clip, Vector3 pos) {
		playSound(clip);
	}
	
	public void PlayClip(string resourcePath, Vector3 pos) {
		playSound(Resources.Load(resourcePath) as AudioClip, pos);
	}
	
	public void PlayBuildClip(string resourcePath, Vector3 pos) {
		playSound(Resources.Load(resourcePath) as AudioClip, pos);
	}
	
	/// <summary>
	/// One looping source per clip: a clip already looping is left as it is.
	/// </summary>
	public void PlayClipCycle(string resourcePath, Vector3 pos) {
		if(!Player._instance.ifSoundOn) {
			return;
		}
		AudioSource source = myAudioSourceHashtable[resourcePath] as AudioSource;
		if(source == null) {
			source = gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load(resourcePath) as AudioClip;
			source.loop = true;
			myAudioSourceHashtable[resourcePath] = source;
		}
		if(!source.isPlaying) {
			source.Play();
		}
	}
	
	public void StopPlayCycleClip() {
		foreach(AudioSource source in myAudioSourceHashtable.Values) {
			source.Stop();
		}
	}
	
	public void ClearMyAudioSourceHashtable() {
		foreach(AudioSource source in myAudioSourceHashtable.Values) {
			Destroy(source);
		}
		myAudioSourceHashtable.Clear();
	}
	
	public void playBGMusic(AudioClip clip, float volume, bool loop) {
		musicSource.clip = clip;
		musicSource.volume = volume;
		musicSource.loop = loop;
		musicSource.Play();
	}
	
	public void StopBGMusic() {
		musicSource.Stop();
	}
	
	public void SetInWar(bool inWar) {
		isInWar = inWar;
	}
}
