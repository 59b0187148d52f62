/*
 * Keeps one progress value per save name. AddProgress looks the name up by exact match and either
 * appends a new entry or overwrites the old value. The copying constructor replays the source's
 * entries through AddProgress, so it skips null entries, and a repeated name ends with its last
 * value.
 */
using System;
using System.Collections.Generic;

namespace Achievements
{
    /// <summary>
    /// One progress value per save name.
    /// </summary>
    [Serializable]
    public class SavesProgress
    {
        public List<SaveProgres> progresses = new List<SaveProgres>();

        public SavesProgress()
        {
        }

        public SavesProgress(SavesProgress other)
        {
            // A null source, or one without a list, leaves this table empty.
            if (other?.progresses == null)
            {
                return;
            }

            foreach (SaveProgres progress in other.progresses)
            {
                if (progress != null)
                {
                    AddProgress(progress.SaveName, progress.Progress);
                }
            }
        }

        /// <summary>
        /// Sets the save's progress, replacing what it had.
        /// </summary>
        public void AddProgress(string saveName, int progress)
        {
            SaveProgres saveProgres = progresses.Find(p => p.SaveName == saveName);
            if (saveProgres == null)
            {
                progresses.Add(new SaveProgres { SaveName = saveName, Progress = progress });
            }
            else
            {
                saveProgres.Progress = progress;
            }
        }

        public bool TryGetProgress(string saveName, out int progress)
        {
            SaveProgres saveProgres = progresses.Find(p => p.SaveName == saveName);
            // A missing save gives 0 and false, so callers can tell a missing save apart from one
            // whose progress is 0.
            progress = saveProgres?.Progress ?? 0;
            return saveProgres != null;
        }
    }
}
