/*
 * Shows two SDK lookups in popups: a manifest metadata value for a fixed key, and the device's
 * connection state with its type and subtype.
 */
using UnityEngine;
using TalriNixSDK.API;


public class Tools : MonoBehaviour
{
    private const string METADATA_MANIFEST_TEST = "ExampleMeta";

    public void GetManifestMetadata()
    {
        string res = ManifestMetadata.GetManifestMetadata(METADATA_MANIFEST_TEST);
        TalriNixSDK.API.GUI.ShowPopUp("GetManifestMetadata return " + res);
    }

    public void ConnectionInfo()
    {
        // Reads the connection details once, and the popup reports the connected flag, type and
        // subtype from that one result.
        Device.ConnectionDetails con = Device.ConnectionInfoType();
        TalriNixSDK.API.GUI.ShowPopUp("ConnectionInfo: connected - " + con.connected + " type - " + con.type + " subtype - " + con.subtype);
    }
}
