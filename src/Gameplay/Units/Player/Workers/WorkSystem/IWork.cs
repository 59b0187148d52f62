/*
 * Work that checks whether it can run, executes for one worker returning a WorkStatus, and reports
 * which resources it needs.
 */
using Gameplay.GameResources;
using Gameplay.Units.Characters;

namespace Gameplay.Units.Player.Workers.WorkSystem
{
    public interface IWork
    {
        public bool CanExecute();
        public WorkStatus Execute(Character worker);
        public bool NeedResource(ResourceID resourceID);
    }
}
