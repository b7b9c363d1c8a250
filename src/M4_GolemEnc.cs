/*
 * Stages that walk the player through an encounter. The player moves a Fairy onto an Embersource
 * and reads a popup about Ember. The tutorial then waits until an ally is badly hurt, has the
 * player select the Fairy, enter skill mode and heal that ally, and ends with a cooldown note.
 * Board-input stages fill Tutorial.Instance.TileWhitelist and call WhitelistClicksOnBoard;
 * M4_FairyHealInfo instead adds the HUD skill button to Whitelist. Update polls BoardLogic state
 * (selection, moves, attacks, skill mode, health) and calls _tutorial.Advance() once the expected
 * action shows. M4_WaitForHurt and M4_HealHurt share one hurt test, so the ally that ends the wait
 * is the kind the heal stage points at.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Tile = UnityEngine.Vector2Int;

public class M4_MoveToEmbersource : Tutorial.ITutorialStage
{
    /// <summary>
    /// Guards Hide so it runs once, on the first Update that sees the Fairy with no moves left.
    /// </summary>
    bool _hidden = false;

    public override void Start()
    {
        // Outside gameplay, or with no Fairy selected, no arrow, message or tile is added and only
        // WhitelistClicksOnBoard runs.
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit fairy = BoardLogic.Instance.GetSelectedUnit();
            if (fairy != null && fairy.GetUnitType() == "Fairy")
            {
                Tutorial.Instance.TileWhitelist.Add(new Tile(fairy.GetX(), fairy.GetY()));

                int targetX = fairy.GetX();
                // The target is one column over and one higher in y: a Fairy at x 1 targets x 0,
                // any other x targets x + 1; e.g. (2, 0) leads to (3, 1), and (1, 0) leads to (0,
                // 1).
                if (targetX == 1) targetX--; else targetX++;
                int targetY = fairy.GetY()+1;
                ScreenManager.Instance.TutorialOverlays.ShowDragArrow(fairy.GetX(), fairy.GetY(), targetX, targetY, 0);
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f, "Drag or Tap the blue square to move to the Embersource tile", TutorialOverlays.OverlayAnchor.Middle);

                // Both the Fairy's own tile and the target are whitelisted, so the Fairy can be
                // picked and moved.
                Tutorial.Instance.TileWhitelist.Add(new Tile(targetX, targetY));
            }
        }

        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit fairy = BoardLogic.Instance.GetSelectedUnit();
            if (fairy != null && fairy.GetUnitType() == "Fairy")
            {
                if (fairy.GetMovesLeft() == 0 && !_hidden)
                {
                    _hidden = true;
                    ScreenManager.Instance.TutorialOverlays.Hide();
                }

                // Completion is judged by row only: any Fairy position with y equal to 1 advances,
                // not just the computed target tile.
                if (fairy.GetY() == 1)
                {
                    _tutorial.Advance();
                }
            }
        }
    }
}

public class M4_EmbersourceInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // No callback is passed; the stage polls the popup's visibility instead.
        ScreenManager.Instance.MsgBoxOk("Embersources", 
            "Usually, you generate 1 Ember <sprite name=\"ember\"> at the end of your turn.\n\n" +
            "Standing on an Embersource gets you an extra Ember. Even Flyers can use them!\n\n" +
            "Use Ember to summon more Creatures!", null);
    }

    public override void Update()
    {
        // Advances once the popup is no longer visible.
        if (BoardLogic.Instance.IsInGameplay() && !ScreenManager.Instance.PopupScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}

public class M4_ContinueEncounter : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f,
            "Defeat the remaining enemies\n\n<color=#808080>[Tap to continue]", TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M4_WaitForHurt : Tutorial.ITutorialStage
{
    public override void Start()
    {
        
    }

    /// <summary>
    /// Start sets nothing up; this stage only waits for an injured ally.
    /// </summary>
    public override void Update()
    {
        // Checked only during player 1's turn.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            List<Unit> units = BoardLogic.Instance.GetUnits();
            for (int i = 0; i < units.Count; ++i)
            {
                Unit unit = units[i];
                // Hurt test: with max health 10, health 6 passes (6 < 7) but 7 does not, and units
                // at 0 health are excluded; the first match is enough.
                if (unit.GetPlayer() == 1 && unit.GetHealth() > 0 && unit.GetHealth() < unit.GetMaxHealth() - 3)
                {
                    _tutorial.Advance();
                    break;
                }
            }
        }
    }
}

public class M4_TapFairyForHeal : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 470f, "Fairies can heal injured allies. Tap the Fairy to inspect her Skill.", 
            TutorialOverlays.OverlayAnchor.Bottom);

        // Arrows and whitelist entries are only added during player 1's turn; each ready player-1
        // Fairy gets one, with arrow indices counting from 0.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            List<Unit> units = BoardLogic.Instance.GetUnits();
            int arrowIndex = 0;
            for (int i = 0; i < units.Count; ++i)
            {
                Unit unit = units[i];
                if (unit.GetPlayer() == 1 && unit.GetUnitType() == "Fairy" && !unit.GetIsDone())
                {
                    ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(unit.GetX(), unit.GetY(), arrowIndex++);
                    Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));
                }
            }
        }

        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            if (selectedUnit != null && selectedUnit.GetUnitType() == "Fairy" && !selectedUnit.GetIsDone())
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M4_FairyHealInfo: Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Message and arrow both sit at fixed offsets from the BottomRight anchor.
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-210f, 545f, "Tap the Skill Button", TutorialOverlays.OverlayAnchor.BottomRight);
        ScreenManager.Instance.TutorialOverlays.ShowArrow(-150f, 340f, TutorialOverlays.OverlayAnchor.BottomRight);
        GameObject skillButton = ScreenManager.Instance.HUDScreen.GetButton("SkillButton");
        // This whitelist takes a GameObject rather than a tile, and WhitelistClicksOnBoard is not
        // called in this stage.
        Tutorial.Instance.Whitelist.Add(skillButton);
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            // Advances when a Fairy is selected and BoardLogic reports skill mode.
            if (selectedUnit != null && selectedUnit.GetUnitType() == "Fairy" && BoardLogic.Instance.IsSkillMode())
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M4_HealHurt : Tutorial.ITutorialStage
{
    /// <summary>
    /// Guards Hide so it runs once, on the first Update that sees the Fairy with no attacks left.
    /// </summary>
    bool _hidden = false;

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 1150f,
            "Drag or Tap the hurt ally to Heal them.", TutorialOverlays.OverlayAnchor.Bottom);
        // HUD buttons are switched off with DisplayButtons(false) while the heal target is chosen.
        ScreenManager.Instance.HUDScreen.DisplayButtons(false);

        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit fairy = BoardLogic.Instance.GetSelectedUnit();
            if (fairy != null)
            {
                // The Fairy's tile is whitelisted so the drag can start from it.
                Tutorial.Instance.TileWhitelist.Add(new Tile(fairy.GetX(), fairy.GetY()));
            }

            List<Unit> units = BoardLogic.Instance.GetUnits();
            int arrowIndex = 0;
            for (int i = 0; i < units.Count; ++i)
            {
                Unit unit = units[i];
                // Same hurt test as M4_WaitForHurt; because of the break, only the first matching
                // ally gets a drag arrow and a whitelisted tile.
                if (unit.GetPlayer() == 1 && unit.GetHealth() > 0 && unit.GetHealth() < unit.GetMaxHealth() - 3)
                {
                    ScreenManager.Instance.TutorialOverlays.ShowDragArrow(fairy.GetX(), fairy.GetY(), unit.GetX(), unit.GetY(), arrowIndex);
                    Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));
                    arrowIndex++;
                    break;
                }
            }
        }

        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit fairy = BoardLogic.Instance.GetSelectedUnit();
            if (fairy != null && fairy.GetUnitType() == "Fairy")
            {
                if (fairy.GetAttacksLeft() == 0 && !_hidden)
                {
                    _hidden = true;
                    ScreenManager.Instance.TutorialOverlays.Hide();
                }
                // Advancement waits for GetIsDone rather than for attacks reaching 0.
                if (fairy.GetIsDone())
                {
                    _tutorial.Advance();
                }
            }
        }
    }
}

public class M4_CooldownInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-210f, 400f, 
            "Heal is now on cooldown. All Skills recharge over time.\n<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.BottomRight);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        // Unlike the other stages, the press is accepted without checking IsInGameplay.
        if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
        {
            _tutorial.Advance();
        }
    }
}
