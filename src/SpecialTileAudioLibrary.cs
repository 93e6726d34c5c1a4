using UnityEngine;



/// <summary>
/// Special tile audio library.
/// </summary>
public class SpecialTileAudioLibrary : BasicTileAudioLibrary {

}
