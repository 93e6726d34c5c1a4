/*
 * Fires particle effects whenever TrashCompactorBoardController raises OnWallShouldMove, or when
 * LaunchParticles is called. Steam emitters play after independent random delays, trash emitters
 * play at once, and each spark point gets a delayed, temporary copy of sparksParticleEmisor. The
 * left and right spark objects serve only as anchors: Awake hides them, and their position,
 * rotation and parent are copied onto each spawned copy. Every delay is drawn from 0 to
 * maximumDelayForSparks, and each copy is destroyed five seconds after it spawns.
 */
using UnityEngine;
using System.Collections;
using ObnoNex.Game.Match3Engine.LevelControllers;

public class SteamParticlesController : MonoBehaviour
{
	public GameObject[] SteamParticleEmisors;
    public GameObject[] trashParticleEmisors;
    public GameObject[] leftSparksParticleEmisors;
    public GameObject[] rightSparksParticleEmisors;

    public GameObject sparksParticleEmisor;
    public float maximumDelayForSparks;

    void Awake()
    {
        foreach(GameObject emisor in leftSparksParticleEmisors)
            emisor.SetActive(false);
        foreach(GameObject emisor in rightSparksParticleEmisors)
            emisor.SetActive(false);
    }

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, since the static event would otherwise
        // keep calling this destroyed component.
        TrashCompactorBoardController.OnWallShouldMove += HandleOnWallShouldMove;
    }

    void OnDestroy()
    {
        TrashCompactorBoardController.OnWallShouldMove -= HandleOnWallShouldMove;
        // Stops pending delayed launches, so none of them touches the arrays or instantiates
        // anything after destruction.
        StopAllCoroutines();
    }

    public void LaunchParticles()
    {
        // The wall argument is never read, so 0 only satisfies the signature.
        HandleOnWallShouldMove(0);
    }

    public void HandleOnWallShouldMove(int obj){
		for (int i = 0; i < SteamParticleEmisors.Length; i++) {
			// Each emitter gets its own coroutine and delay; with maximumDelayForSparks at 2, the
			// steam puffs spread over up to two seconds.
			StartCoroutine(DelayedSteamParticleLaunch( i, Random.Range(0f, maximumDelayForSparks) ));
		}

        for(int i = 0; i < trashParticleEmisors.Length; i++)
        {
            // Play(true) also starts child particle systems; each entry needs a ParticleSystem
            // component.
            trashParticleEmisors[i].GetComponent<ParticleSystem>().Play(true);
        }

        for(int i = 0; i < leftSparksParticleEmisors.Length; i++)
        {
            StartCoroutine(DelayedLeftParticleLaunch( i, Random.Range(0f, maximumDelayForSparks) ));
        }

        for(int i = 0; i < rightSparksParticleEmisors.Length; i++)
        {
            StartCoroutine(DelayedRightParticleLaunch( i, Random.Range(0f, maximumDelayForSparks) ));
        }
	}

    IEnumerator DelayedSteamParticleLaunch(int index, float time)
    {
        yield return new WaitForSeconds(time);
        SteamParticleEmisors[index].GetComponent<ParticleSystem>().Play(true);
    }

    IEnumerator DelayedLeftParticleLaunch(int index, float time)
    {
        yield return new WaitForSeconds(time);
        // The copy takes the anchor's world position and rotation, then joins the anchor's parent
        // so it moves with that parent.
        GameObject particle = Instantiate(sparksParticleEmisor, leftSparksParticleEmisors[index].transform.position, leftSparksParticleEmisors[index].transform.rotation) as GameObject;
        particle.transform.SetParent(leftSparksParticleEmisors[index].transform.parent);
        Destroy (particle, 5f);
    }

    IEnumerator DelayedRightParticleLaunch(int index, float time)
    {
        yield return new WaitForSeconds(time);
        GameObject particle = Instantiate(sparksParticleEmisor, rightSparksParticleEmisors[index].transform.position, rightSparksParticleEmisors[index].transform.rotation) as GameObject;
        particle.transform.SetParent(rightSparksParticleEmisors[index].transform.parent);

        // Only the second right anchor has its copy's renderers set to sorting order -1, which
        // draws them behind order-0 renderers in the same sorting layer.
        if(index == 1)
        {
            Renderer[] myRenderers = particle.GetComponentsInChildren<Renderer>();

            // We recall that the renderers must live in different layers
            foreach(Renderer r in myRenderers)
            {
                if(r != null)
                {
                    r.sortingOrder = -1;
                }
            }
        }

        Destroy (particle, 5f);
    }
}
