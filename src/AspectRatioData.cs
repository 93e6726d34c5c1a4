/*
 * Hands the board's row and column counts, read from the BoardData on the same object, and the
 * serialized conf array to the manager's shared resizeCamera, then asks it to resize; Finish
 * clears those values again.
 */
using UnityEngine;

[System.Serializable] 
public class AspectRatiosConf
{
	[Space(5)]
	[Header("values")]
	public float size;
	public float bottomDistance;
	public float leftDistance;
}


public class AspectRatioData : MonoBehaviour
{
	[Space(5)]
	[Header("General Values")] 
	public bool isActive;
	private int rows;
	private int columns;
	
	public AspectRatiosConf[] confs = new AspectRatiosConf[8];

	void Awake()
	{
	}
	
	public void Init()
	{
		BoardData boardData = GetComponent<BoardData> ();
		rows = boardData.numRows;
		columns = boardData.numColumns;
		isActive = true;
		Match3Manager.Instance.resizeCamera.confs = confs;
		Match3Manager.Instance.resizeCamera.rows = rows;
		Match3Manager.Instance.resizeCamera.columns = columns;
		// Resize is called only after confs, rows and columns have all been set.
		Match3Manager.Instance.resizeCamera.Resize ();
	}
	
	public void Finish()
	{
		isActive = false;
		Match3Manager.Instance.resizeCamera.confs = null;
		Match3Manager.Instance.resizeCamera.rows = 0;
		Match3Manager.Instance.resizeCamera.columns = 0;
	}
}
