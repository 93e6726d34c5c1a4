using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

/// <summary>
/// Waits for any behaviour to finish an action. Plays the tutorial items once the finished
/// behaviour is among the named character's behaviours, as listed by
/// TutorialWorldRepresentationController.
/// </summary>
public class OnCharacterBehavioursFinishedTutorialLauncher : AbstractTutorialLauncher
{
    public String characterName;

    private void Awake()
    {
        AbstractBaseBehaviour.OnActionFinished += HandleOnActionFinished;
    }

    private void OnDestroy()
    {
        AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;
    }

    private void HandleOnActionFinished(AbstractBaseBehaviour behaviour)
    {
        // Looked up again on each event, so behaviours added to the character later still count. A
        // null list means no match.
        List<AbstractBaseBehaviour> behaviours = Singleton<TutorialWorldRepresentationController>.Instance.GetCharacterBehaviours(characterName);

        if (behaviours != null && behaviours.Contains(behaviour))
        {
            AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;

            PlayTutorialItems();
        }
    }
}
