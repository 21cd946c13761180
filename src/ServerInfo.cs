/*
 * Shows an on-screen label giving the address and port of the parent Server's console, cycling
 * through the local IP addresses. Start reads the port from a Server component on this object or a
 * parent and destroys this object when there is none. A coroutine then gathers the addresses once
 * and rewrites m_currentIP every ten seconds. OnGUI draws m_currentIP each frame.
 */
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using UnityEngine;
using CUDLR;

public class ServerInfo : MonoBehaviour
{
    /// <summary>
    /// These four are fractions of the screen size, so the label scales with resolution.
    /// </summary>
    [SerializeField, Range(0f, 1f)] float m_uiLeftBorder = 0.1f;
    [SerializeField, Range(0f, 1f)] float m_uiBottomBorder = 0.1f;
    [SerializeField, Range(0f, 1f)] float m_uiWidth = 0.5f;
    [SerializeField, Range(0f, 1f)] float m_uiHeight = 0.1f;

    string m_port;
    string m_currentIP;

    void Start()
    {
        var server = GetComponentInParent<Server>();
        if (server != null)
        {
            m_port = ":" + server.Port;
        }
        else
        {
            Destroy(gameObject);
        }

        StartCoroutine(LoopIPAddresses());
    }

    IEnumerator LoopIPAddresses()
    {
        // DNS results and Unity's own player address are merged, and Distinct drops an address
        // reported by both sources.
        var addresses = FindIPAddresses()
            .Concat(new[] { Network.player.ipAddress })
            .Distinct()
            .ToArray();

        if (!addresses.Any())
        {
            m_currentIP = "Console: no net conn";
            yield break;
        }

        while (true)
        {
            for (int ipIndex = 0; ipIndex < addresses.Length; ipIndex++)
            {
                var ipAddress = addresses[ipIndex];
                // With three addresses, the second one shows as "Console: <ip>:<port> (2/3)".
                m_currentIP = string.Format("Console: {2}{3} ({0}/{1})", ipIndex + 1, addresses.Length, ipAddress, m_port);
                yield return new WaitForSeconds(10.0f);
            }
        }
    }

    IEnumerable<string> FindIPAddresses()
    {
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return new string[0];
        }

        // A failed host lookup gives an empty list, as an unavailable network does.
        try
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            return host.AddressList.Select(ip => ip.ToString());
        }
        catch
        {
            return new string[0];
        }
    }

    void OnGUI()
    {
        var oldColor = GUI.color;
        GUI.color = Color.black;

        var left = m_uiLeftBorder * Screen.width;
        // GUI y runs downward from the top. At height 1000 and border 0.1, the label starts at y
        // 900.
        var bottom = Screen.height - m_uiBottomBorder * Screen.height;
        var width = Screen.width * m_uiWidth;
        var height = Screen.height * m_uiHeight;

        Rect r = new Rect(left, bottom, width, height);
        GUI.Label(r, m_currentIP);

        GUI.color = oldColor;
    }
}
