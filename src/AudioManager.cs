/*
 * Plays looping background music on one AudioSource and sound effects round-robin over five more,
 * all added to this object in Awake. Clips load from Resources under ResourcesDir. The music and
 * sound switches are stored in PlayerPrefs as 1 or 0, default on, and checked on every play call.
 */
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager> {

	AudioSource m_Bg;
	AudioSource[] m_effect;
	int index;
	public string ResourcesDir = string.Empty;
	protected override void Awake()
	{
		base.Awake();

		m_Bg = gameObject.AddComponent<AudioSource>();
		m_Bg.playOnAwake = false;
		m_Bg.loop = true;
		m_Bg.volume = 0.5f;
		
		// Five effect sources let up to five effects overlap; a sixth call stops and reuses the
		// oldest source.
		m_effect = new AudioSource[5];
		for (int i = 0; i < 5; i++)
		{
			m_effect[i] = gameObject.AddComponent<AudioSource>();
		}
		
		
		// Uses ResourcesDir's value at Awake time and does nothing while music is off.
		PlayMusic("bg");
	}

	public void StopMusic(){
		m_Bg.Stop();
	}

	public void PlayMusic(string audioName)
	{
		if (!IsMusicOn())
		{
			return;
		}
		// The same clip name just restarts Play; a clip that fails to load leaves the current
		// music untouched.
		if ((m_Bg.clip == null ? string.Empty : m_Bg.clip.name) != audioName)
		{
			var path = ResourcesDir + "/" + audioName;
			var clip = Resources.Load<AudioClip>(path);
			if (clip != null)
			{
				m_Bg.clip = clip;
				m_Bg.Play();
			}
		}
		else 
		{
			m_Bg.Play();
		}
	}

	public void PlayEffect(string audioName)
	{

		if (!IsSoundOn())
		{
			return;
		}
		var path = ResourcesDir + "/" + audioName;
		var clip = Resources.Load<AudioClip>(path);
		// index % 5 picks the source; e.g. index 7 uses source 2.
		m_effect[index % m_effect.Length].Stop();
		m_effect[index % m_effect.Length].PlayOneShot(clip);
		index++;
	}

	public bool IsSoundOn()
	{
		bool isOn = true;
		int sound = PlayerPrefs.GetInt("sound", 1);
		if (sound == 0)
		{
			isOn = false;
		}
		return isOn;
	}
	
	public void SetSound(bool isOn)
	{
		if (isOn)
		{
			PlayerPrefs.SetInt("sound", 1);
		}
		else
		{
			PlayerPrefs.SetInt("sound", 0);
		}
	}

	public bool IsMusicOn()
	{
		
		bool isOn = true;
		int music = PlayerPrefs.GetInt("music", 1);
		if (music == 0)
		{
			isOn = false;
		}
		return isOn;
	}
	
	public void SetMusic(bool isOn)
	{
		if (isOn)
		{
			PlayerPrefs.SetInt("music", 1);
			// Turning music on restarts "bg"; SetSound plays nothing.
			PlayMusic("bg");
		}
		else
		{
			PlayerPrefs.SetInt("music", 0);
			StopMusic();
		}
		
	}
}
