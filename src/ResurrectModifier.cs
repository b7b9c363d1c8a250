/*
 * Respawns a dead unit once. The modifier is flagged global, so OnDeath checks the dying unit
 * itself and skips the player unit and any unit of another player. On the first match it destroys
 * the body's object and spawns a new unit with the same type, level, AI roles and affinity on that
 * tile.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Create a new unit after dying
public class ResurrectModifier : IModifier
{
    /// <summary>
    /// One counter covers every death this instance sees, so it allows one resurrection in total.
    /// </summary>
    int _resurrections = 0;

    //-----------------------------------------------------------------------------
    public override bool IsGlobal { get { return true; } }

    //-----------------------------------------------------------------------------
    public override void OnDeath(Unit unit)
    {
        if (unit.IsPlayer())
            return;

        if (_resurrections < 1 && unit.GetPlayer() == _player)
        {
            _resurrections++;

            UnityInterface.DestroyObject(unit.GameObject);
            BoardLogic.Instance.SpawnUnitInternalAsync(unit.GetUnitType(), unit.GetX(), unit.GetY(), unit.GetPlayer(), unit.GetLevel(), unit.GetAIRoles(), unit.GetPosAffinity(), 0);
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Resurrect Once";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Resurrect";
    }
};
