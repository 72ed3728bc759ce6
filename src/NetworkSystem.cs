/*
 * Keeps one object alive across scenes that, every pingInterval seconds while
 * GameController.IsStarted is false, requests a web page, sets the static isOnline flag from the
 * result and, if a Date header came back, stores that server time and how many minutes the device
 * clock runs ahead of it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class NetworkSystem : MonoBehaviour
{
    private static NetworkSystem Instance = null;

    public static bool isOnline = false;
    public float pingInterval = 3.0f;
    public string pingUrl = "http://www.google.com";

    public static DateTime CurrentDate;
    public static double TimeDiffMinutes;
    private UnityWebRequest request;

    public static bool TimeSynchronized
    {
        get
        {
            // A device clock behind the server gives a negative difference, so it always counts as
            // synchronized, while one 120 minutes ahead fails.
            return TimeDiffMinutes <= 90;
        }
    }

    private void Start()
    {
        // Later copies neither ping nor persist.
        if (Instance == null)
        {
            Instance = this;

            this.StartCoroutine(this.Ping());

            DontDestroyOnLoad(this.gameObject);
        }
    }

    private IEnumerator Ping()
    {
        while (true)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(this.pingUrl))
            {
                if (!GameController.IsStarted)
                {
                    yield return request.SendWebRequest();
                    string date = request.GetResponseHeader("Date");
                    if (!string.IsNullOrEmpty(date))
                    {
                        NetworkSystem.CurrentDate = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
                        TimeSpan timeDiff = DateTime.UtcNow.ToUniversalTime().Subtract(NetworkSystem.CurrentDate.ToUniversalTime());
                        NetworkSystem.TimeDiffMinutes = timeDiff.TotalMinutes;
                    }

                    isOnline = (!request.isNetworkError && !request.isHttpError);
                }
                yield return new WaitForSeconds(this.pingInterval);
            }
        }
    }
}
