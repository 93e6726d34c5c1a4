// Stand-in for the Kochava attribution SDK (Kochava). No attribution server is reachable here: once the game
// sets its attribution callback, the callback is answered on the next frame with "false", the SDK's word for
// "no attribution data" (an organic install).
using Services;

public static class Kochava
{
    public delegate void AttributionCallback(string data);

    static AttributionCallback s_AttributionCallback;

    public static void SetAttributionCallback(AttributionCallback callback)
    {
        s_AttributionCallback = callback;
        if (callback == null) return;
        ServiceCallbacks.NextFrame(() =>
        {
            // only the callback still set is answered
            if (s_AttributionCallback == callback) callback("false");
        });
    }
}
