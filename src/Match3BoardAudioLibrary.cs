using UnityEngine;

/// <summary>
/// The board's audio library in a match-3 level: the level music, and a sound for each combo.
/// </summary>
public abstract class Match3BoardAudioLibrary : BoardAudioLibrary
{
	public abstract void ReproduceComboClip(int combo);
}
