/*
 * Checks connectivity in two steps: first the platform's reachability flag, then a live probe,
 * either a ping to ipAddress or a web request to urlAddress, depending on checkMode. StartChecking
 * starts the probe and records its start time. Update then polls the active probe each frame until
 * it finishes or waitingTime seconds pass. The result is logged and reported through
 * OnInternetCheckerDone, and the probe field is cleared so polling stops.
 */
using System;
using UnityEngine;

// This code demonstrate how to check internet connection.
// You should not use one address for this, because this address could be blocked in the country of user,
// or could be not accessable temporary.
public class InternetChecker : MonoBehaviour
{
    public delegate void OnInternetCheckerDoneDelegate(bool isInternet);
    public AddressCheckMode checkMode;
    /// <summary>
    /// When false, a carrier-data connection counts as no internet and no probe is started.
    /// </summary>
    public bool allowCarrierDataNetwork = true;

    public string ipAddress = "8.8.8.8";

    public string urlAddress = "http://www.google.com";

    /// <summary>
    /// Seconds to wait for a probe before reporting failure; the Inspector limits it to 1 to 20.
    /// </summary>
    [Range(1.0f, 20.0f)]
    public float waitingTime = 2.0f;

    public bool startCheckingOnStart = true;

    /// <summary>
    /// The pending IP probe; null when no ping is being polled.
    /// </summary>
    private Ping ping;
    /// <summary>
    /// The pending URL probe; null when no request is being polled.
    /// </summary>
    private WWW www;
    /// <summary>
    /// Time.time at the moment the probe started; timeouts are measured from it.
    /// </summary>
    private float pingStartTime;

    public event OnInternetCheckerDoneDelegate OnInternetCheckerDone;

    public void Start()
    {
        if (startCheckingOnStart)
        {
            StartChecking();
        }
    }

    /// <summary>
    /// Polls only the probe that matches the current checkMode; with no probe pending, this does
    /// nothing.
    /// </summary>
    public void Update()
    {
        if (checkMode == AddressCheckMode.URL)
        {
            UpdateUrlMode();
        }
        else
        {
            UpdateIpMode();
        }
    }

    /// <summary>
    /// Calling this while a probe is pending replaces that probe and restarts the timer.
    /// </summary>
    public void StartChecking()
    {
        bool isInternet = false;

        // Any other reachability value, such as NotReachable, leaves isInternet false.
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                isInternet = allowCarrierDataNetwork;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                isInternet = true;
                break;
        }

        // Fails at once without starting a probe, so no timeout runs.
        if (isInternet == false)
        {
            InternetIsNotAvailable();
            return;
        }

        if (checkMode == AddressCheckMode.URL)
        {
            StartUrlMode();
        }
        else
        {
            StartIpMode();
        }

        // Example: a probe started at 5.0s with waitingTime 2 fails at the first Update at or
        // after 7.0s if it has not finished.
        pingStartTime = Time.time;
    }

    private void InternetIsNotAvailable()
    {
        Debug.Log("No Internet :(");

        if (OnInternetCheckerDone != null)
        {
            OnInternetCheckerDone(false);
        }
    }

    private void InternetAvailable()
    {
        Debug.Log("Internet is available! ;)");

        if (OnInternetCheckerDone != null)
        {
            OnInternetCheckerDone(true);
        }
    }

    private void StartIpMode()
    {
        this.ping = new Ping(this.ipAddress);
    }

    private void StartUrlMode()
    {
        this.www = new WWW(urlAddress);
    }

    private void UpdateIpMode()
    {
        if (this.ping != null)
        {
            Debug.Log("UpdateIpMode");
            bool stopCheck = true;

            // A finished ping counts as available only when a reply came back; a finished request
            // only when it has no error.
            if (this.ping.isDone)
            {
                Debug.Log("UpdateIpMode isDone");
                if (this.ping.time >= 0)
                {
                    InternetAvailable();
                }
                else
                {
                    InternetIsNotAvailable();
                }
            }
            else if (Time.time - pingStartTime < waitingTime)
            {
                // Still within waitingTime: the ping is kept so the next frame checks it again.
                stopCheck = false;
            }
            else
            {
                Debug.Log("UpdateIpMode not available");
                // Timed out: the ping is abandoned and failure is reported.
                InternetIsNotAvailable();
            }

            if (stopCheck)
            {
                // Clearing the probe stops further polling, so each check reports only once.
                ping = null;
            }
        }
    }

    private void UpdateUrlMode()
    {
        if (this.www != null)
        {
            bool stopCheck = true;

            if (www.isDone)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    InternetAvailable();
                }
                else
                {
                    InternetIsNotAvailable();
                }
            }
            else if (Time.time - pingStartTime < waitingTime)
            {
                // Still within waitingTime: the request is kept for the next frame.
                stopCheck = false;
            }
            else
            {
                InternetIsNotAvailable();
            }

            if (stopCheck)
            {
                // Clearing the request stops polling after its single report.
                www = null;
            }
        }
    }
}
