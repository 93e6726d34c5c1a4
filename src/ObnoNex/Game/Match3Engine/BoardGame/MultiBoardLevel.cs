using UnityEngine;

/// <summary>
/// Root of a level layout: its children carry the Board of each board of the level.
/// </summary>
public class MultiBoardLevel : MonoBehaviour
{
	public Board[] boards;

	void Awake()
	{
		if (boards == null || boards.Length == 0)
		{
			boards = GetComponentsInChildren<Board>(true);
		}
	}
}
