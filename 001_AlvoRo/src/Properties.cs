/*
 * Tries out SDK property storage with fixed keys. Ordinary properties are set and read back,
 * permanent properties are set and read back, and a one-entry extras dictionary is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using TalriNixSDK.API;

public class Properties : MonoBehaviour
{
    private const string PARAM_FOR_TEST = "TEST";
    private const string VALUE_FOR_SET = "TEST_VALUE";
    private const string PERMANENT_PARAM = "PPARAM";
    private const string PERMANENT_VALUE = "PVALUE";
    public const string EXTRA_KEY = "EKEY";
    public const string EXTRA_VALUE = "EVALUE";

    /// <summary>
    /// Reads the key straight after setting it; the empty string is the default Get returns when no
    /// value is found.
    /// </summary>
    public void SetAndGet()
    {
        TalriNixSDK.API.Properties.Set(PARAM_FOR_TEST, VALUE_FOR_SET);
        string getted = TalriNixSDK.API.Properties.Get(PARAM_FOR_TEST, string.Empty);
        TalriNixSDK.API.GUI.ShowPopUp("Properties.Get TEST contains " + getted);
    }

    public void Permanent()
    {
        TalriNixSDK.API.Properties.SetPermanent(PERMANENT_PARAM, PERMANENT_VALUE, false);
        string getted = TalriNixSDK.API.Properties.GetPermanent(PERMANENT_PARAM);
        TalriNixSDK.API.GUI.ShowPopUp("Properties.Get Permanent PPARAM contains " + getted);
    }

    /// <summary>
    /// Static, so Core.Initialize can send the extras before the SDK starts without needing an
    /// instance of this behaviour.
    /// </summary>
    public static void SetExtra()
    {
        Dictionary<string, string> extras = new Dictionary<string, string>();
        extras.Add(EXTRA_KEY, EXTRA_VALUE);
        TalriNixSDK.API.Properties.SetExtra(extras);
    }
}
