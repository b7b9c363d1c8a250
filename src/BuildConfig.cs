/*
 * Reads buildconfig.json from StreamingAssets and exposes one chosen profile through read-only
 * static properties. The file's "Active" name, defaulting to "prod", picks an entry under
 * "Configs". If LoadJSON returns null, or that entry is absent or not an object, every value falls
 * back to fixed placeholders. Until Load runs, the properties return null or false.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

public static class BuildConfig
{
    private static string _heliosApiKey;
    private static string _heliosAppID;
    private static bool _isDev;
    private static string _p4CL;

    public static string HeliosApiKey { get { return _heliosApiKey; } }
    public static string HeliosAppId { get { return _heliosAppID; } }
    public static bool IsDev { get { return _isDev; } }
    public static string P4ChangeList { get { return _p4CL; } }

    public static void Load() {
        JObject buildconfig = Utils.LoadJSON(Path.Combine(Application.streamingAssetsPath, "buildconfig.json"));
        JObject config = null;

        if (buildconfig != null) {
            string active = Utils.JSONGet(buildconfig, "Active", "prod");
            config = buildconfig["Configs"][active] as JObject;
        }

        if (config != null) {
            _heliosApiKey = (string)config["HeliosApiKey"];
            _heliosAppID = (string)config["HeliosAppId"];
            _isDev = Utils.JSONGet(config, "IsDevServer", false);
            _p4CL = Utils.JSONGet(config, "P4ChangeList", "");
        } else {
            _heliosApiKey = "???";
            _heliosAppID = "???";
            _isDev = false;
            _p4CL = "";
        }
    }

    /// <summary>
    /// Prefixes "CL" to the loaded changelist value, giving just "CL" when it is empty.
    /// </summary>
    private static string GetP4ChangeList() {
        return "CL" + P4ChangeList;
    }
}
