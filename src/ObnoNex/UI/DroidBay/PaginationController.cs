/*
 * Marks the current memory page by turning on the matching on-dot and every other off-dot. Awake
 * applies DroidBayFSM's current index when its instance is valid. Later changes arrive through the
 * static OnChangedCurrentMemoryIndex event, which is removed in OnDestroy.
 */
using ObnoNex.DroidBay;
using UnityEngine;

namespace ObnoNex.UI.DroidBay
{
	public class PaginationController : MonoBehaviour
	{
		[Space(5f)]
		[Header("")]
		public GameObject[] onDots;
		public GameObject[] offDots;
		
		#region Unity

		private void Reset()
		{

		}
		
		private void Awake()
		{
			if (DroidBayFSM.IsInstanceValid)
			{
				SelectIndex(DroidBayFSM.Instance.CurrentMemoryIndex);
			}

			DroidBayFSM.OnChangedCurrentMemoryIndex += this.HandleOnChangedCurrentMemoryIndex;
		}

		private void OnDestroy()
		{
			DroidBayFSM.OnChangedCurrentMemoryIndex -= this.HandleOnChangedCurrentMemoryIndex;
		}

		private void Start()
		{

		}

		#endregion

		#region Events
		
		private void HandleOnChangedCurrentMemoryIndex(int index)
		{
			this.SelectIndex(index);
		}
		
		#endregion
		
		private void SelectIndex(int index)
		{
			// An index outside both arrays, such as -1, hides every on-dot and shows every
			// off-dot.
			for(int i = 0; i < onDots.Length; i++)
			{
				onDots[i].SetActive(index == i);
			}

			for(int i = 0; i < offDots.Length; i++)
			{
				offDots[i].SetActive(index != i);
			}
		}
	}
}
