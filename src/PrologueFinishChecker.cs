/*
 * Reports the prologue as finished from day 8 onward. It finishes once the named dialogue has
 * ended, or two hours after sunrise without it. The constructor subscribes to dialogue endings and
 * Dispose must unsubscribe. IsFinished only reads state and is meant to be polled.
 */
using System;
using Controllers.Time;
using DialogueSystem.Runtime.Core;

public class PrologueFinishChecker : IAppStageFinishChecker, IDisposable
{
    private const string DialogueIdToFinishPrologue = "dilemma_firstswarm_end";

    private readonly DialogueManager _dialogueManager;
    private bool _dialogueToFinishPrologueEnded;

    public PrologueFinishChecker(DialogueManager dialogueManager)
    {
        _dialogueManager = dialogueManager;
        _dialogueManager.OnDialogueEnded += OnDialogueEnded;
    }
    
    public void Dispose()
    {
        _dialogueManager.OnDialogueEnded -= OnDialogueEnded;
    }

    private void OnDialogueEnded(Dialogue obj)
    {
        if (obj.ID == DialogueIdToFinishPrologue)
        {
            // The flag is never reset, so a dialogue that ended before day 8 still counts once day
            // 8 arrives.
            _dialogueToFinishPrologueEnded = true;
        }
    }

    public bool IsFinished()
    {
        int day = 8;
        if (TimeController.Day >= day)
        {
            if (_dialogueToFinishPrologueEnded)
            {
                return true;
            }

            // In case player didn't start required dialogue we end the prologue two hours after sunrise.
            if (TimeController.Hour >= TimeController.SunriseHour + 2)
            {
                return true;
            }
        }

        return false;
    }
}
