/*
 * Collects stats for a played match-3 level and sends them as query parameters of a web request.
 * On game start it stores the level time and sets the remaining moves to 999. On a win it derives
 * elapsed time, score, turns used and level number, then calls track, which waits for the request
 * and logs the URL and reply.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using JsonFx.Json;

public class GameplayTracker : MonoBehaviour
{
    public string player = string.Empty;
    private string version = string.Empty;

    private int level;
    private int turns;
    private float time;
    private int score;

    private const string API_TRACKER_URL = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?player={0}&version={1}&level={2}&turns={3}&time={4}&score={5}" ;
    
    // Use this for initialization
    void Start ()
    {
    }

    void onDestroy() {
        Match3Logic.OnWinGame -= Match3Logic_OnWinGame;
        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
    }

    private void Match3Logic_OnStartGame(int obj)
    {
        time = Time.timeSinceLevelLoad;
        (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves=999;
    }

    private void Match3Logic_OnWinGame()
    {
        // time still holds the start value, so this turns it into seconds spent.
        time = Time.timeSinceLevelLoad - time;
        score = Singleton<Match3Manager>.Instance.scoreSystem.Score;
        // Counted from the 999 set at start: 987 moves left gives 12 turns.
        turns=999-(Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves;
        level =Singleton<BlackBoard>.Instance.LevelNumber;
        track();
        (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves=1;
    }

    void track()
    {
        // Values fill the placeholders in order: player, version, level, turns, time, score.
        WWW www = new WWW(string.Format(API_TRACKER_URL, player, version,level,turns,time,score));
        while (!www.isDone) { }
        Debug.Log("DONE");
        Debug.Log(string.Format(API_TRACKER_URL, player, version,level,turns,time,score));
        Debug.Log(www.text);
    }
}
