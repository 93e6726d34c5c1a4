/*
 * Keeps, for each side of a connection tile, the neighbouring renderer it links to and whether
 * that side's link graphic shows. It also plays the tile's connect, disconnect and exit animations
 * through named animator triggers. ResetConnections clears every side by disabling each one
 * through EnableConnection.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	/// <summary>
	/// The graphics of a connection tile: one link graphic per side (index by
	/// SWConnectionTile.Sense) shown towards each connected neighbour, and the animator triggers of
	/// connecting, disconnecting and leaving.
	/// </summary>
	public class SWConnectionRenderer : TileSpriteRenderer
	{
		public GameObject[] connections = new GameObject[(int)SWConnectionTile.Sense.Count];
		public Animator animator;
		public string connectTrigger = "Connect";
		public string disconnectTrigger = "Disconnect";
		public string beforeExitTrigger = "BeforeExit";
		public string exitTrigger = "Exit";

		[System.NonSerialized]
		public SWConnectionRenderer[] connectedRenderers = new SWConnectionRenderer[(int)SWConnectionTile.Sense.Count];

		public void ResetConnections()
		{
			for (int i = 0; i < connectedRenderers.Length; i++)
			{
				EnableConnection((SWConnectionTile.Sense)i, null, false);
			}
		}

		public void EnableConnection(SWConnectionTile.Sense sense, SWConnectionRenderer other, bool enable)
		{
			int index = (int)sense;
			// A sense outside the array, such as Sense.Count itself, is ignored.
			if (index < 0 || index >= connectedRenderers.Length)
			{
				return;
			}

			connectedRenderers[index] = enable ? other : null;
			// The connections array can be shorter than the number of senses, so a side with no
			// graphic still records its neighbour.
			if (index < connections.Length && connections[index] != null)
			{
				connections[index].SetActive(enable);
			}
		}

		public void DoConnectAnim()
		{
			SetTrigger(connectTrigger);
		}

		public void DoDisconnectAnim()
		{
			SetTrigger(disconnectTrigger);
		}

		public void DoEffectBeforeExitAnim()
		{
			SetTrigger(beforeExitTrigger);
		}

		public void DoEffectOnExitAnim()
		{
			SetTrigger(exitTrigger);
		}

		void SetTrigger(string trigger)
		{
			// With no animator assigned, the first trigger looks one up among the children. An
			// empty trigger name plays nothing.
			if (animator == null)
			{
				animator = GetComponentInChildren<Animator>();
			}
			if (animator != null && !string.IsNullOrEmpty(trigger))
			{
				animator.SetTrigger(trigger);
			}
		}
	}
}
