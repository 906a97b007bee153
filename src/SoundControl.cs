/*
 * Builds the game's sound table and plays entries from it. SoundControl.init is skipped when audio
 * is disabled or when any of the nine sound groups is missing from the hierarchy. Otherwise it
 * finds each group by path and appends every child's AudioSource to the static Sounds.audios list
 * in a fixed group order, then copies that list into loader.sounds. Sounds plays a Sound enum
 * value cast to an index into that list, so the enum order has to match the child order across the
 * groups. Some overloads pick one of several sounds at random or vary the pitch by a percentage.
 */
using UnityEngine;

namespace TCar {
public class SoundControl : MonoBehaviour
{
	public GameObject mini;
	public GameObject bus;
	public GameObject fuel;
	public GameObject fx;
	public GameObject area;
	public GameObject bfx;
	public GameObject sw;
	public GameObject coin;
	public GameObject pow;
	public SoundLoader loader;

	public SoundControl ()
	{
	}

	public void init ()
	{
		if (GameSetup.Audio.disabled)
			return;
		
		// The nine GameObject fields are overwritten with the hierarchy lookups, whatever was
		// assigned beforehand.
		if (! loadGameObjects ())
			return;
		
		// A fresh list each time, so running init again rebuilds the table instead of appending a
		// second copy.
		Sounds.audios = new System.Collections.Generic.List<AudioSource> ();
		loader.addSounds (mini.transform);
		loader.addSounds (bus.transform);
		loader.addSounds (fuel.transform);
		loader.addSounds (fx.transform);
		loader.addSounds (area.transform);
		loader.addSounds (bfx.transform);
		loader.addSounds (sw.transform);
		loader.addSounds (coin.transform);
		loader.addSounds (pow.transform);
		
		// Copies the finished table into the loader's array.
		loader.copyFrom (Sounds.audios);
	}

	private bool loadGameObjects ()
	{
		bool ret = true;
		// The &= operator does not short-circuit, so all nine paths are looked up and each missing
		// one is logged.
		ret &= loader.loadGob ("Sounds/Mini", out mini);
		ret &= loader.loadGob ("Sounds/Bus", out bus);
		ret &= loader.loadGob ("Sounds/Fuel", out fuel);
		ret &= loader.loadGob ("Sounds/Fx", out fx);
		ret &= loader.loadGob ("Sounds/Area", out area);
		ret &= loader.loadGob ("Sounds/Bfx", out bfx);
		ret &= loader.loadGob ("Sounds/Sw", out sw);
		ret &= loader.loadGob ("Sounds/Coin", out coin);
		ret &= loader.loadGob ("Sounds/Pow", out pow);
		return ret;
	}
}

public static class Sounds
{
	public static System.Collections.Generic.List<AudioSource> audios;
	/// <summary>
	/// Fixed buffers reused by the 2-, 3- and 4-sound overloads so a call allocates nothing; their
	/// contents are overwritten on every call.
	/// </summary>
	private static Sound[] sounds2 = new Sound[ 2 ];
	private static Sound[] sounds3 = new Sound[ 3 ];
	private static Sound[] sounds4 = new Sound[ 4 ];

    public static void play (Sound s)
    {
        playOnce (audios [(int)s], 1.0f, 1.0f);
    }

    public static void play (Sound s, float vol)
    {
        playOnce (audios [(int)s], vol, 1.0f);
    }

    public static void play (Sound s, float vol, float pit)
    {
        playOnce (audios [(int)s], vol, pit);
    }

    public static void play (Sound s, float vol, float pit, float var)
    {
        // var is a percentage: pit 1 with var 10 gives a pitch between 0.9 and 1.1.
        playOnce (audios [(int)s], vol, retuned (pit, var));
    }

    public static void play (Sound s1, Sound s2, float pit, float var)
    {
        sounds2 [0] = s1;
        sounds2 [1] = s2;
        play (sounds2, pit, var);
    }

    public static void play (Sound s1, Sound s2, Sound s3, float pit, float var)
    {
        sounds3 [0] = s1;
        sounds3 [1] = s2;
        sounds3 [2] = s3;
        play (sounds3, pit, var);
    }

    public static void play (Sound s1, Sound s2, Sound s3, Sound s4, float pit, float var)
    {
        sounds4 [0] = s1;
        sounds4 [1] = s2;
        sounds4 [2] = s3;
        sounds4 [3] = s4;
        play (sounds4, pit, var);
    }

    public static void play (Sound[] sounds, float pit, float var)
    {
        // The integer Range excludes its upper bound, so each listed sound is equally likely;
        // volume is fixed at 1.
        int si = UnityEngine.Random.Range (0, sounds.Length); 
        playOnce (audios [(int)sounds [si]], 1.0f, retuned (pit, var));
    }
	
	public static void play (Sound[] sounds, float vol, float pit, float var)
	{
		int si = UnityEngine.Random.Range (0, sounds.Length); 
		playOnce (audios [(int)sounds [si]], vol, retuned (pit, var));
	}

	public static void play (AudioSource sound)
	{
		playOnce (sound, 1.0f, 1.0f);
	}
	
	public static void play (AudioSource sound, float vol)
	{
		playOnce (sound, vol, 1.0f);
	}

	public static void loop (AudioSource sound, float vol)
	{
		playLoop (sound, vol, 1.0f);
	}
	
	public static void stop (AudioSource sound)
	{
		if (GameSetup.Audio.disabled)
			return;
		sound.Stop ();
	}

	public static void setMasterVolume (float v)
	{
		AudioListener.volume = v;
	}

	//--- private ------------------

	private static void play (int i)
	{
		play (i, 1.0f);
	}
	
	private static void play (int i, float vol)
	{
		playOnce (audios [i], vol, 1.0f);
	}
	
	private static void playOnce (AudioSource sound, float vol, float pit)
	{
		if (GameSetup.Audio.disabled)
			return;
		sound.volume = vol;
		sound.pitch = pit;
		sound.loop = false;
		sound.Play ();
	}
	 
	private static void playLoop (AudioSource sound, float vol, float pit)
	{
		if (GameSetup.Audio.disabled)
			return;

		sound.volume = vol;
		sound.pitch = pit;
		sound.loop = true;
		// Volume and pitch are updated even while playing, and the sound is only started when
		// silent, so calling this every frame adjusts a running loop without restarting it.
		if (!sound.isPlaying)
			sound.Play ();
	}

	private static float retuned (float pitch, float variance)
    {
        float v = variance * 0.01f;
        return pitch * UnityEngine.Random.Range (1.0f - v, 1.0f + v);
    }

    private static float retuneCorrectly (float pitch, float variance)
    {
        // this version approximates the logarithmic behaviour of pitch
        // but needs a constraint on the domain of the variance
        float v = UnityEngine.Mathf.Clamp (1.0f + variance * 0.01f, 0.5f, 2.0f);
        // Spreads by a ratio rather than an offset: variance 50 gives v 1.5 and a factor between
        // about 0.67 and 1.5; the clamp keeps v between 0.5 and 2.
        return pitch * UnityEngine.Random.Range (1.0f / v, 1.0f * v);
    }
}

[System.Serializable]
public struct SoundLoader
{
	public AudioSource[] sounds;

	public bool loadGob (string name, out GameObject gob)
	{
		// GameObject.Find matches a hierarchy path and returns only active objects.
		gob = GameObject.Find (name);
		bool ret = gob != null;
		if (!ret)
			Debug.LogError ("SoundController: GO " + name + " missing in Hierarchy!");
		return ret;
	}

	public void addSounds (Transform root)
	{
		// A child without an AudioSource adds a null entry, which keeps the following indexes in
		// line with the enum.
		for (int i = 0; i < root.childCount; i++)
			Sounds.audios.Add (root.GetChild (i).GetComponent<AudioSource> ());
	}

	public void copyFrom (System.Collections.Generic.List<UnityEngine.AudioSource> ss)
	{
		sounds = new AudioSource[ ss.Count ];
		ss.CopyTo (sounds);
	}
}

} // namespace TCar
