/*
 * Spawns a timed copy of a configured object as an instant action. DoAction clones it, copies the
 * source's world position, local scale and rotation onto the clone, schedules the clone's
 * destruction after timeToDestroy seconds and finishes the action right away.
 */
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;


namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.BaseBehaviour.BaseBehaviourActors.SpecificAnimations
{
    public class SpawnGameObjectBaseBehaviourActor : AbstractBaseBehaviourActor
    {
        public GameObject gameObject;
        public float timeToDestroy;



        public override void DoAction()
        {
            base.DoAction();

            GameObject instance = Instantiate(gameObject);
            instance.transform.position = gameObject.transform.position;
            instance.transform.localScale = gameObject.transform.localScale;
            instance.transform.rotation = gameObject.transform.rotation;
            Destroy(instance, timeToDestroy);
            FinishAction();
        }

        
    }
}
