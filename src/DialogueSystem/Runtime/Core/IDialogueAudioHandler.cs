using System.Collections;
using System.Collections.Generic;

namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// Plays the voice of dialogue lines.
    /// </summary>
    public interface IDialogueAudioHandler
    {
        /// <summary>
        /// Loads the voices of the dialogue's lines, given by id; runs as a coroutine.
        /// </summary>
        IEnumerator Load(string dialogueId, List<string> dialogueLines);

        void Unload(string id);

        void PlayDialogueLine(DialogueLine dialogueLine);

        void StopCurrentDialogueLine();

        /// <summary>
        /// Length in seconds of the line's voice, 0 when it has none.
        /// </summary>
        float GetDuration(string id);

        void SetSpeed(float multiplier);

        void PauseTransmission();

        void UnpauseTransmission();
    }
}
