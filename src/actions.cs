/*
 * Holds the static functions that skills bind into ActionDelegate pairs. Can functions test a
 * target tile, and Do functions carry out the effect using numbers from the skill's JObject
 * config. Most Do functions first assert their matching Can check and then read the tile again, so
 * callers run the check before the effect. Knockback and Ram share FindPositionToSlideTo, which
 * walks a straight line from the acting unit through the target. LineAoE picks its direction by a
 * similar axis rule. All board reads and moves go through BoardLogic.Instance.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;


public static class Actions
{
#region CanDo Functions
    /// <summary>
    /// Rejects every tile whatever the config or unit.
    /// </summary>
    public static bool False(JObject config, Unit unit, int x, int y)
    {
        return false;
    }

    /// <summary>
    /// Accepts every tile, including empty ones, because it reads nothing.
    /// </summary>
    public static bool True(JObject config, Unit unit, int x, int y)
    {
        return true;
    }
#endregion

#region Do Functions

    //-----------------------------------------------------------------------------
    public static void Null(JObject config, Unit unit, int x, int y)
    {

    }

    //-----------------------------------------------------------------------------
    public static bool CanDamage(JObject config, Unit unit, int x, int y)
    {
        // The target must exist and belong to another player, so empty tiles, allies and the
        // acting unit itself all return false.
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        if (target == null || target.GetPlayer() == unit.GetPlayer())
            return false;

        return true;
    }

    //-----------------------------------------------------------------------------
    public static void Damage(JObject config, Unit unit, int x, int y)
    {
        // Only coordinates are passed in, so after the assertion the unit on the tile is read
        // again.
        Utils.Assert(CanDamage(config, unit, x, y));
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        // "damage" has no default here, while "counts_as_attack" falls back to true and goes
        // straight to ApplyDamage.
        int damage = (int)config["damage"];
        bool countsAsAttack = Utils.JSONGet(config, "counts_as_attack", true);

        target.ApplyDamage(unit, damage, countsAsAttack);
    }

    //-----------------------------------------------------------------------------
    public static void AttackDamage(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanDamage(config, unit, x, y));
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        // The amount comes from the unit's own DoAttack, and config adds nothing here.
        unit.DoAttack(target);
    }

    //-----------------------------------------------------------------------------
    public static void Fireball(JObject config, Unit unit, int x, int y)
    {
        // The effect plays first; Damage then runs the CanDamage assertion, so the config needs a
        // "damage" key too.
        UnityInterface.AddOneShotFX("fireball", x, y);
        Damage(config, unit, x, y);
    }

    //-----------------------------------------------------------------------------
    public static bool CanSummon(JObject config, Unit unit, int x, int y)
    {
        // Summoning needs only an unoccupied tile; terrain is not tested.
        return BoardLogic.Instance.GetUnitAtTile(x, y) == null;
    }

    //-----------------------------------------------------------------------------
    public static void Summon(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanSummon(config, unit, x, y));
        string type = (string)config["type"];

        int player = unit.GetPlayer();
        // The summon belongs to the caster's player unless config sets "player" to some other
        // number.
        player = Utils.JSONGet(config, "player", player);

        // "ai" is optional: the as-cast gives null when it is missing or not an array, and that
        // null is passed on.
        JArray ais = config["ai"] as JArray;

        // The new unit takes the caster's level.
        BoardLogic.Instance.SpawnUnitInternalAsync(type, x, y, player, unit.GetLevel(), ais);
    }

    //-----------------------------------------------------------------------------
    public static void HitAndRun(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanDamage(config, unit, x, y));
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        // The attack happens first, then remaining moves are set, not added, to "move". A value of
        // 2 leaves exactly 2 moves whatever was left before.
        AttackDamage(config, unit, x, y);

        int moves = (int)config["move"];
        unit.SetMovesLeft(moves);
    }

    //-----------------------------------------------------------------------------
    public static bool CanHeal(JObject config, Unit unit, int x, int y)
    {
        // Heal targets must be on the caster's side, which includes the caster, and below max
        // health, so full-health allies are rejected.
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        if (target == null || target.GetPlayer() != unit.GetPlayer())
        {
            return false;
        }

        return target.GetHealth() < target.GetMaxHealth();
    }

    //-----------------------------------------------------------------------------
    public static void Heal(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanHeal(config, unit, x, y));

        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        // The flat "health" value goes to ApplyHealth with the caster as the first argument.
        int health = (int)config["health"];
        target.ApplyHealth(unit, health);
    }

    //-----------------------------------------------------------------------------
    public static bool CanTeleport(JObject config, Unit unit, int x, int y)
    {
        // The destination must be empty and pass CanStandOnTile for this unit.
        if (BoardLogic.Instance.GetUnitAtTile(x, y) != null)
            return false;

        if (!BoardLogic.Instance.CanStandOnTile(unit, x, y))
            return false;

        return true;
    }

    //-----------------------------------------------------------------------------
    public static void Teleport(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanTeleport(config, unit, x, y));
        BoardLogic.Instance.Unit_Teleport(unit, x, y);
            // The effect plays at the destination after the move.
            UnityInterface.AddOneShotFX("burrow", x, y);
    }

    //-----------------------------------------------------------------------------
    public static bool FindPositionToSlideTo(Unit unit, Unit target, int currentX, int currentY, int x, int y, int distance, out int newX, out int newY, out int ramX, out int ramY)
    {
        // The outputs start at the target tile and the mover's tile, so a false result leaves both
        // positions unmoved.
        newX = x;
        newY = y;
        ramX = currentX;
        ramY = currentY;

        int deltaX = 0, deltaY = 0;

        // Steps run along x whenever the x values differ and along y otherwise. A diagonal offset
        // therefore slides along x only, and equal coordinates give a zero step.
        if (currentX != x)
        {
            deltaX = x > currentX ? 1 : -1;
        }
        else if (currentY != y)
        {
            deltaY = y > currentY ? 1 : -1;
        }

        bool found = false;

        // Both points advance one tile per pass, so the mover always ends one tile behind the
        // target's landing tile. Example: unit (2,5), target (3,5), distance 2 tests landing (4,5)
        // with mover (3,5), then landing (5,5) with mover (4,5).
        for (int i = 0; i < distance; i++)
        {
            x += deltaX;
            y += deltaY;
            currentX += deltaX;
            currentY += deltaY;

            // The landing tile must be on the board and empty; a null target skips the standing
            // test.
            if (BoardLogic.Instance.IsValid(x, y) && BoardLogic.Instance.GetUnitAtTile(x, y) == null)
            {
                if (target == null || BoardLogic.Instance.CanStandOnTile(target, x, y))
                {
                    bool accept = true;

                    // Check that we can move to our new position
                    if (unit != null)
                    {
                        // This applies only when ramming. The mover's next tile must be standable
                        // and either empty or hold the target, which still stands there on the
                        // first step.
                        if (!BoardLogic.Instance.CanStandOnTile(unit, currentX, currentY))
                        {
                            accept = false;
                        }
                        else
                        {   // Check if there is anything in the way
                            Unit tileUnit = BoardLogic.Instance.GetUnitAtTile(currentX, currentY);
                            accept = tileUnit == null || tileUnit == target;
                        }
                    }

                    // The loop never stops at a failed step, and each accepted step overwrites the
                    // outputs. The farthest acceptable step wins, even one beyond a blocked tile.
                    if (accept)
                    {
                        found = true;
                        newX = x;
                        newY = y;
                        ramX = currentX;
                        ramY = currentY;
                    }
                }
            }
        }

        return found;
    }

    //-----------------------------------------------------------------------------
    static bool FindKnockbackPosition(Unit unit, Unit target, int distance, out int newX, out int newY)
    {
        // A null mover means only the target's landing tile is tested, and the mover outputs are
        // thrown away.
        int tmpX, tmpY;
        // The line runs from the pushing unit to the target, so the push goes directly away from
        // the pusher.
        return FindPositionToSlideTo(null, target, unit.GetX(), unit.GetY(), target.GetX(), target.GetY(), distance, out newX, out newY, out tmpX, out tmpY);
    }

    //-----------------------------------------------------------------------------
    public static bool CanKnockback(JObject config, Unit unit, int x, int y)
    {
        int newX, newY;
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        // A target is required and a unit cannot push itself, but allies are not excluded.
        if (target == null || target == unit)
            return false;

        // "distance" defaults to 1 and sets the farthest push in tiles.
        int distance = Utils.JSONGet(config, "distance", 1);
        return FindKnockbackPosition(unit, target, distance, out newX, out newY);
    }

    //-----------------------------------------------------------------------------
    public static void Knockback(JObject config, Unit unit, int x, int y)
    {
        int newX, newY;
        Utils.Assert(CanKnockback(config, unit, x, y));
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        int distance = Utils.JSONGet(config, "distance", 1);
        // The search repeats the check's inputs, so on an unchanged board it returns the same tile
        // CanKnockback found.
        FindKnockbackPosition(unit, target, distance, out newX, out newY);

        BoardLogic.Instance.Unit_Knockback(target, newX, newY);
    }

    //-----------------------------------------------------------------------------
    public static void StealLife(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanDamage(config, unit, x, y)); // Can do damage to enemies in range
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        // The heal is a percentage of what DoAttack returns, using integer division: 7 damage at
        // "percent" 50 gives 3.
        int damage = unit.DoAttack(target);
        int percent = (int)config["percent"];
        int steal = (damage * percent) / 100;

        // The heal goes to the attacker, with the target passed as the first argument.
        unit.ApplyHealth(target, steal);
        UnityInterface.AddOneShotFX("life_steal", x, y);
    }

    //-----------------------------------------------------------------------------
    public static void DoubleAttack(JObject config, Unit unit, int x, int y)
    {
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        // After the attack, the remaining attack count goes up by one, giving the unit one more
        // attack.
        unit.DoAttack(target);
        unit.SetAttacksLeft(unit.GetAttacksLeft() + 1);
    }

    //-----------------------------------------------------------------------------
    public static bool CanRam(JObject config, Unit unit, int x, int y)
    {
        // Ram rejects an empty tile and the unit itself. Unlike knockback, the slide search here
        // also needs the rammer's own path to be standable.
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        if (target == null || target == unit)
            return false;

        int distance = Utils.JSONGet(config, "distance", 1);
        int targetX, targetY;
        int ramX, ramY;

        // The rammer's position is the start and the chosen tile is the target, so both units move
        // along the line between them.
        return FindPositionToSlideTo(unit, target, unit.GetX(), unit.GetY(), x, y, distance, out targetX, out targetY, out ramX, out ramY);
    }

    //-----------------------------------------------------------------------------
    public static void Ram(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanRam(config, unit, x, y));

        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        int distance = Utils.JSONGet(config, "distance", 1);
        int targetX, targetY;
        int ramX, ramY;

        FindPositionToSlideTo(unit, target, unit.GetX(), unit.GetY(), x, y, distance, out targetX, out targetY, out ramX, out ramY);

        // The rammer moves to the tile behind the target's landing tile, then the target moves to
        // its landing tile.
        BoardLogic.Instance.Unit_Knockback(unit, ramX, ramY);
        BoardLogic.Instance.Unit_Knockback(target, targetX, targetY);
    }

    //-----------------------------------------------------------------------------
    public static void CooldownModify(JObject config, Unit unit, int x, int y)
    {
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        // Only a non-null target is asserted, so a unit of any player can have its cooldowns
        // changed.
        Utils.Assert(target != null);

        // "cooldown" goes to ReduceSkillCooldown as it is.
        int amount = (int)config["cooldown"];
        target.ReduceSkillCooldown(amount);
    }

    //-----------------------------------------------------------------------------
    public static bool CanSwap(JObject config, Unit unit, int x, int y)
    {
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
        if (target == null || target == unit)
            return false;

        // Each unit must be able to stand on the other's tile.
        return (BoardLogic.Instance.CanStandOnTile(unit, target.GetX(), target.GetY())
                && BoardLogic.Instance.CanStandOnTile(target, unit.GetX(), unit.GetY()));
    }

    //-----------------------------------------------------------------------------
    public static void Swap(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanSwap(config, unit, x, y));
        Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);

        BoardLogic.Instance.Unit_Swap(unit, target);
    }

    //-----------------------------------------------------------------------------
    static void DoSplashDamage(Unit unit, int damage, int x, int y)
    {
        // Neighbours off the board are skipped, and only enemies of the attacker take damage.
        if (BoardLogic.Instance.IsValid(x, y))
        {
            Unit target = BoardLogic.Instance.GetUnitAtTile(x, y);
            if (target != null && target.GetPlayer() != unit.GetPlayer())
            {
                // Splash is indirect damage and passes false as the attack flag.
                BoardLogic.Instance.CauseIndirectDamageToUnit(unit, damage, target, false);
            }
        }
    }

    //-----------------------------------------------------------------------------
    public static void SplashDamage(JObject config, Unit unit, int x, int y)
    {
        // Only the four orthogonal neighbours are hit; the centre tile takes no damage here.
        int damage = (int)config["damage"];
        DoSplashDamage(unit, damage, x + 1, y);
        DoSplashDamage(unit, damage, x - 1, y);
        DoSplashDamage(unit, damage, x, y + 1);
        DoSplashDamage(unit, damage, x, y - 1);
    }

    //-----------------------------------------------------------------------------
    public static bool CanChangeTile(JObject config, Unit unit, int x, int y)
    {
        Unit tileUnit = BoardLogic.Instance.GetUnitAtTile(x, y);
        // An empty tile can always change. Otherwise the unit on it must be able to stand on the
        // new tile type.
        if (tileUnit == null)
            return true;

        string tileStr = (string)config["tile"];
        // The tile type is parsed from "tile" by BCD2Num starting at index 0.
        int tileType = Utils.BCD2Num(tileStr, 0);

        return BoardLogic.Instance.CanStandOnTile(tileUnit, tileType);
    }

    //-----------------------------------------------------------------------------
    public static void ChangeTile(JObject config, Unit unit, int x, int y)
    {
        Utils.Assert(CanChangeTile(config, unit, x, y));
        string tileStr = (string)config["tile"];
        int tileType = Utils.BCD2Num(tileStr, 0);
        // The third character of "tile" is the tile's model (its prefab variant), so the string
        // needs at least three characters.
        char tileModel = tileStr[2];

        BoardLogic.Instance.SetTile(x, y, tileType, tileModel);
    }

    //-----------------------------------------------------------------------------
    public static void CalculateLineAoEDirection(int fromX, int fromY, int toX, int toY, out int dirX, out int dirY)
    {
        dirX = 0;
        dirY = 0;

        // This uses the same axis rule as the slide search but never yields a zero step. When both
        // coordinates match it picks y with a step of -1.
        if (fromX != toX)
        {
            dirX = toX > fromX ? 1 : -1;
        }
        else
        {
            dirY = toY > fromY ? 1 : -1;
        }
    }

    //-----------------------------------------------------------------------------
    public static void LineAoE(JObject config, Unit unit, int x, int y)
    {
        // The aimed tile must hold an enemy, but damage runs along the line from the caster for
        // "distance" tiles.
        Utils.Assert(CanDamage(config, unit, x, y)); // Can do damage to enemies in range

        int dirX, dirY;
        CalculateLineAoEDirection(unit.GetX(), unit.GetY(), x, y, out dirX, out dirY);

        int damage = (int)config["damage"];
        bool countsAsAttack = Utils.JSONGet(config, "counts_as_attack", true);
        int distance = Utils.JSONGet(config, "distance", 1);

        // Find the units hit
        int currentX = unit.GetX(), currentY = unit.GetY();
        // Example: caster (0,0), aim (0,2), distance 3 visits (0,1), (0,2) and (0,3). Only (0,2)
        // takes direct damage. An aim off the line, or beyond distance, gets no direct hit.
        for (int i = 0; i < distance; i++)
        {
            currentX += dirX;
            currentY += dirY;

            if (BoardLogic.Instance.IsValid(currentX, currentY))
            {
                Unit tileUnit = BoardLogic.Instance.GetUnitAtTile(currentX, currentY);
                // Allies on the line are skipped; they do not stop the line.
                if (tileUnit != null && tileUnit.GetPlayer() != unit.GetPlayer())
                {
                    if (x == currentX && y == currentY)
                    {
                        tileUnit.ApplyDamage(unit, damage, countsAsAttack);
                    }
                    else
                    {
                        BoardLogic.Instance.CauseIndirectDamageToUnit(unit, damage, tileUnit, countsAsAttack);
                    }
                }
            }
        }
    }
#endregion
}
