/// <summary>
/// Tuning of the board: fall speeds (tiles per second) and the bounce of landing tiles.
/// </summary>
[System.Serializable]
public class Match3Configuration
{
	public float tileGravity_initialSpeed = 6f;
	public float tileGravity_acceleration = 30f;
	public float tileGravity_maxSpeed = 15f;
	public float tileBounce_fallBounceStiffness = 0.1f;
	public float tileBounce_fallBouncePower = 0.1f;
}
