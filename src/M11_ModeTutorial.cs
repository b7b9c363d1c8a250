/*
 * Nine tutorial stages that each explain one board feature and then wait for a tap. Every Start
 * follows the same order. It places one or two arrows at hard-coded board tiles, except
 * M20_RuneOfPowerInfo, which shows none. It then shows the message, either tied to arrow 0 or at a
 * fixed screen offset, and calls WaitForButtonPress last. Every Update polls IsButtonPressed only
 * while BoardLogic reports gameplay, and calls _tutorial.Advance() once both checks pass in the
 * same Update.
 */
using UnityEngine;

public class M11_FastTileInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // The arrow index 0 set here is the same index passed as the fourth argument to
        // ShowTutorialMessageAtArrow below, so the message is placed relative to this arrow with a
        // (0, 0) offset.
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(2, 2, 0);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "This is a Quick Tile, it costs 1/2 the normal move points to enter.\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
        // Start arms the button wait; Update only reads the outcome through IsButtonPressed.
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        // A press does not count unless BoardLogic reports gameplay, so the stage stays active
        // until a press is seen during gameplay.
        if (BoardLogic.Instance.IsInGameplay())
        {
            if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
            {
                _tutorial.Advance();
            }
        }
    }
}

/// <summary>
/// Same tap-to-continue flow as M11_FastTileInfo, pointing at tile (2, 1) instead.
/// </summary>
public class M15_SlowTileInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(2, 1, 0);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "This is a Slow Tile, it costs x2 the normal move points to enter.\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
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

public class M16_SlowTileInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Two arrows are shown with indices 0 and 1; the message follows arrow 0 at tile (1, 2),
        // shifted 100 in x and anchored TopRight, while arrow 1 marks tile (3, 2) on its own.
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(1, 2, 0);
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(3, 2, 1);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(100f, 0f,
            "This is a variant look of a Slow Tile.\n\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.TopRight);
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

public class M18_DefendInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Single-arrow tap-to-continue stage pointing at tile (3, 2).
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(3, 2, 0);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "This is a Defense Encounter protect your Ley Crystal.\n\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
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

public class M20_RuneOfPowerInfo: Tutorial.ITutorialStage
{
    public override void Start()
    {
        // No arrow is shown here, so the screen-anchored ShowTutorialMessage is used instead of
        // the arrow-relative variant.
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f,
            "Runes of Power grant bonuses to Ground creatures standing on them\n<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);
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

public class M20_AttackRuneInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Points at tile (3, 4), with the message tied to arrow 0.
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(3, 4, 0);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "Ground creatures deal +3 damage when standing on a Potency Rune.\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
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

public class M24_DamageTileInfo: Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Arrows 0 and 1 mark tiles (0, 3) and (4, 3); the message is not tied to either arrow but
        // offset 150 in y from the Middle anchor.
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(0, 3, 0);
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(4, 3, 1);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 150f,
            "Ground creatures standing in Devilvine at the start of their turn lose 1 Health <sprite name=\"health\">\n<color=#808080>[Tap to Continue]",
            TutorialOverlays.OverlayAnchor.Middle);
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

public class M32_DefenseRuneInfo: Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Same arrow tiles and message offset as M24_DamageTileInfo; only the text differs.
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(0, 3, 0);
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(4, 3, 1);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 150f,
            "Ground creatures gain +3 armor <sprite name=\"armor\"> when standing on a Bulwark Rune\n<color=#808080>[Tap to Continue]",
            TutorialOverlays.OverlayAnchor.Middle);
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

public class M45_HealingRuneInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(2, 3, 0);
        // The arrow index argument 0 on the next line ties this message to the arrow at tile (2,
        // 3).
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "Ground creatures regain 4 Health <sprite name=\"health\"> when starting their turn on a Rune of Vigor\n<color=#808080>[Tap to Continue]",
            0, TutorialOverlays.OverlayAnchor.Middle);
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
