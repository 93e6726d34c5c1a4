/// <summary>
/// The tile's audio library (BasicTileAudioLibrary on the tile).
/// </summary>
public abstract partial class AbstractTile
{
	BasicTileAudioLibrary cachedAudioLibrary;

	public BasicTileAudioLibrary audioLibrary
	{
		get
		{
			if (cachedAudioLibrary == null)
			{
				cachedAudioLibrary = GetComponent<BasicTileAudioLibrary>();
			}
			return cachedAudioLibrary;
		}
	}

	partial void ReproduceDestroyedAudio()
	{
		if (audioLibrary != null)
		{
			audioLibrary.ReproducDestroyedAudio();
		}
	}
}
