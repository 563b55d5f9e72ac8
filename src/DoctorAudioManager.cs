/*
 * Singleton audio manager that adds two lazily found child audio sources: one for looped, pausable
 * effects and one for a second voice-over channel. Each getter scans only direct children by exact
 * name and caches what it finds; if no child matches, it stays null and scans again on the next
 * access.
 */
using UnityEngine;
using TMPro;

//This script is not in the listener architecture

[RequireComponent(typeof(AudioSource))]
public class DoctorAudioManager : AudioManager {

	private static DoctorAudioManager _instance;

	public static DoctorAudioManager instance
	{
		get
		{
			// The instance is found once with a scene search and cached; if none exists, it stays
			// null and the search repeats on each access.
			if(_instance == null)
			{
				_instance = FindObjectOfType<DoctorAudioManager>();
			}
			return _instance;
		}
	}

	//sfx that can be paused for example to play dialog. Those are the type of sfx that are looped and can be paused
	private AudioSource _sourceSFXLooped;
	public AudioSource sourceSFXLooped {
		get{
			if (_sourceSFXLooped == null) {
				foreach(Transform t in transform)
				{
					if(t.name == "sourceSFXLooped")
					{
						_sourceSFXLooped = t.GetComponent<AudioSource>();
					}
				}
			}
			return _sourceSFXLooped;
		}
	}

	//second voiceover source, taken from the child named "Voiceovers2"
	private AudioSource _VOSource2;
	public AudioSource VOSource2 {
		get{
			if (_VOSource2 == null) {
				foreach(Transform t in transform)
				{
					if(t.name == "Voiceovers2")
					{
						_VOSource2 = t.GetComponent<AudioSource>();
					}
				}
			}
			return _VOSource2;
		}
	}
}
