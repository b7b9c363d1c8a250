/*
 * Two stages teaching the avatar's skill. M8_PlayerSKillInfo whitelists the HUD skill button and
 * advances once the selected player unit is in skill mode. M8_UsePlayerSkill then shows a drag
 * from the avatar to the fixed tile (2, 2) and advances when the avatar is done.
 */
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

public class M8_PlayerSKillInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-210f, 645f, 
            "With a Weapon Equipped your Avatar now has an active skill. [Tap the Skill Button]", TutorialOverlays.OverlayAnchor.BottomRight);
        ScreenManager.Instance.TutorialOverlays.ShowArrow(-150f, 340f, TutorialOverlays.OverlayAnchor.BottomRight);
        GameObject skillButton = ScreenManager.Instance.HUDScreen.GetButton("SkillButton");
        Tutorial.Instance.Whitelist.Add(skillButton);
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            // IsPlayer, not a unit-type string, identifies the unit here.
            if (selectedUnit != null && selectedUnit.IsPlayer() && BoardLogic.Instance.IsSkillMode())
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M8_UsePlayerSkill : Tutorial.ITutorialStage
{
    public override void Start()
    {
        int playerX = BoardLogic.Instance.GetPlayerUnit().GetX();
        int playerY = BoardLogic.Instance.GetPlayerUnit().GetY();
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f, "Drag or Tap on the wolf to use your Skill.", TutorialOverlays.OverlayAnchor.Middle);
        // The target tile (2, 2) is hard-coded; it and the avatar's tile are the only tiles
        // whitelisted.
        ScreenManager.Instance.TutorialOverlays.ShowDragArrow(playerX, playerY, 2, 2, 0);
        Tutorial.Instance.TileWhitelist.Add(new Tile(playerX, playerY));
        Tutorial.Instance.TileWhitelist.Add(new Tile(2, 2));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            if (selectedUnit != null && selectedUnit.IsPlayer())
            {
                // Advances on GetIsDone, not on the skill landing.
                if (selectedUnit.GetIsDone())
                {
                    _tutorial.Advance();
                }
            }
        }
    }
}
