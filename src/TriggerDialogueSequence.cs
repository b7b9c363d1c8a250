/*
 * Plays the dialogue sequence named in the constructor and advances as soon as the dialogue screen
 * is not visible.
 */
using System;
using static Tutorial;
using Newtonsoft.Json.Linq;

public class TriggerDialogueSequence : ITutorialStage
{
    private String _sequence;

    public TriggerDialogueSequence(String sequence)
    {
        this._sequence = sequence;
    }

    public override void Start()
    {
        ScreenManager.Instance.PlayDialogue(_sequence);
    }

    public override void Update()
    {
        if (!ScreenManager.Instance.DialogueScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
