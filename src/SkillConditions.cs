/*
 * Supplies target filters that share one signature (giver, target, tile) and return whether a
 * skill may apply there. Each filter handles a null target in its own way: NotMorphed and
 * NotStunned accept it, while NotUndead and IsUndead reject it.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class SkillConditions
{
    //-----------------------------------------------------------------------------
    public static bool True(Unit giver, Unit target, int x, int y)
    {
        return true;
    }

    //-----------------------------------------------------------------------------
    public static bool IsGround(Unit giver, Unit target, int x, int y)
    {
        return !target.CanFly();
    }

    //-----------------------------------------------------------------------------
    public static bool IsFlyer(Unit giver, Unit target, int x, int y)
    {
        return target.CanFly();
    }

    //-----------------------------------------------------------------------------
    public static bool NotMorphed(Unit giver, Unit target, int x, int y)
    {
        if (target == null)
            return true;

        return !target.IsMorphed();
    }

    //-----------------------------------------------------------------------------
    public static bool NotStunned(Unit giver, Unit target, int x, int y)
    {
        if (target == null)
            return true;

        return !target.IsStunned(); ;
    }

    //-----------------------------------------------------------------------------
    public static bool NotUndead(Unit giver, Unit target, int x, int y)
    {
        if (target == null)
            return false;

        // A unit counts as undead when its tags array contains "undead".
        return !Utils.JArrayContains(target.GetTags(), "undead");
    }

    //-----------------------------------------------------------------------------
    public static bool IsUndead(Unit giver, Unit target, int x, int y)
    {
        if (target == null)
            return false;

        return Utils.JArrayContains(target.GetTags(), "undead");
    }

    //-----------------------------------------------------------------------------
    public static bool IsTileDefault(Unit giver, Unit target, int x, int y)
    {
        // A default tile has a ground cost of exactly 10 and no tile effects at all.
        if (BoardLogic.Instance.GetGroundCost(x, y) != 10)
            return false;

        return (BoardLogic.Instance.GetTileEffects(x, y) == null);
    }

    //-----------------------------------------------------------------------------
    public static bool IsTileBlocked(Unit giver, Unit target, int x, int y)
    {
        // Any ground cost above 100 counts as blocked.
        return BoardLogic.Instance.GetGroundCost(x, y) > 100;
    }

    //-----------------------------------------------------------------------------
    public static bool IsCarryingShield(Unit giver, Unit target, int x, int y)
    {
        // Only the player unit qualifies. The item is read from the static Player's "hand2" slot,
        // not from giver.
        if (!giver.IsPlayer())
            return false;

        string shield = Player.GetItem("hand2");
        if (shield == "")
            return false;

        // The item is looked up in the equipment tuning and counts only when its slots array has
        // exactly one entry, so an item with two slots returns false.
        JArray slots = BoardLogic.EquipmentTuning["Equipment"][shield]["slots"] as JArray;
        return slots.Count == 1;
    }
}
