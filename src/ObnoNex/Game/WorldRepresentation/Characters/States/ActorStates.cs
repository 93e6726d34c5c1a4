/*
 * Declares an empty ActorStates class with only a parameterless constructor.
 */
namespace ObnoNex.Game.WorldRepresentation.Characters.States
{
	public class ActorStates
	{
		public ActorStates ()
		{
		}
	}
}
