/*
 * Pairs a validity test with an effect; both take a skill's JSON config, the acting unit and a
 * target tile.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public struct ActionDelegate
{
    public delegate bool CanDoFunc(JObject config, Unit unit, int x, int y);
    public delegate void DoFunc(JObject config, Unit unit, int x, int y);

    public CanDoFunc CanDo;
    public DoFunc Do;

    public ActionDelegate(CanDoFunc canDo_, DoFunc do_)
    {
        CanDo = canDo_;
        Do = do_;
    }
}
