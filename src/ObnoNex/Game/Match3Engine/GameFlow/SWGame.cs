using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Turns;
using ObnoNex.UI;

namespace ObnoNex.Game.Match3Engine.GameFlow
{
	/// <summary>
	/// The level's hub for what surrounds the board in scene 3_Game: the game UI, the level's flow,
	/// the characters' turns, the cameras and the world behind the board. Once the board is loaded
	/// the UI is initialised and the layout counts as loaded.
	/// </summary>
	public class SWGame : Singleton<SWGame>
	{
		#region Inspector Fields
		[Header("Game")]
		public GameUiController UI;
		public GameFlowLogic Logic;
		public LevelCompletedTextController levelCompletedTextController;
		public MonoBehaviour gameCheatController;

		[Header("World")]
		public Transform worldRepresentation;
		public Renderer quadRenderer;

		[Header("Cameras")]
		public Camera worldMiddleGroundCamera;
		public Camera ortographicCamera;
		public Camera perspectiveCamera;
		public Camera perspectiveFrontLayoutCamera;
		public Camera renderBoardCamera;
		#endregion

		bool layoutIsLoaded;
		bool customExit;
		bool hideBoardAfterFreeFall;

		#region Properties
		/// <summary>
		/// The characters' turns (the level director of the flow).
		/// </summary>
		public LevelDirector Characters
		{
			get { return Logic != null ? Logic.levelDirector : null; }
		}

		public bool layoutLoaded
		{
			get { return layoutIsLoaded; }
		}

		public bool haveCustomExit
		{
			get { return customExit; }
		}

		public bool haveHideBoardAfterFreeFall
		{
			get { return hideBoardAfterFreeFall; }
		}
		#endregion

		#region Unity Methods
		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
			if (UI == null)
			{
				UI = GetComponentInChildren<GameUiController>();
			}
			if (Logic == null)
			{
				Logic = GetComponentInChildren<GameFlowLogic>();
			}
			if (worldRepresentation == null)
			{
				worldRepresentation = transform;
			}
			Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
		}

		protected override void OnDestroy()
		{
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
			base.OnDestroy();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The level ends through its own exit instead of the win panel's.
		/// </summary>
		public void SetCustomExit()
		{
			customExit = true;
		}

		/// <summary>
		/// The board is hidden once the free fall is over.
		/// </summary>
		public void SetHideBoardAfterFreeFall()
		{
			hideBoardAfterFreeFall = true;
		}
		#endregion

		void HandleOnLevelLoaded()
		{
			layoutIsLoaded = true;
			if (UI != null)
			{
				UI.InitComponent();
			}
		}
	}
}
