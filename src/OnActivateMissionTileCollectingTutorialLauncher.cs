/*
 * Two-stage trigger: it waits for the first mission tile-collecting activation, then plays the
 * tutorial items at the next game start. Each handler unsubscribes itself, so the sequence fires
 * once. OnDestroy removes both handlers because either one may still be attached.
 */
using System;
using ObnoNex.Missions;

public class OnActivateMissionTileCollectingTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake()
    {
        MissionsManager.OnActivateMissionTileCollecting += HandleOnActivateMissionTileCollecting;
    }

    private void OnDestroy()
    {
        MissionsManager.OnActivateMissionTileCollecting -= HandleOnActivateMissionTileCollecting;
        Match3Logic.OnStartGame -= HandleOnStartGame;
    }

    private void HandleOnActivateMissionTileCollecting(String missionId)
    {
        MissionsManager.OnActivateMissionTileCollecting -= HandleOnActivateMissionTileCollecting;

        Match3Logic.OnStartGame += HandleOnStartGame;
    }

    private void HandleOnStartGame(int boardNum)
    {
        Match3Logic.OnStartGame -= HandleOnStartGame;

        PlayTutorialItems();
    }
}
