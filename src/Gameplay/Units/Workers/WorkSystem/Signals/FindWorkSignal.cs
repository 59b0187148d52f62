/*
 * Carries a worker together with its previous work and previous area work; the constructor only
 * copies the three values into public fields.
 */
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;

namespace Gameplay.Units.Workers.WorkSystem.Signals
{
    public class FindWorkSignal
    {
        public Character Worker;
        public WorkBase PreviousWork;
        public AreaWork PreviousAreaWork;

        public FindWorkSignal(Character worker, WorkBase previousWork, AreaWork previousAreaWork)
        {
            Worker = worker;
            PreviousWork = previousWork;
            PreviousAreaWork = previousAreaWork;
        }
    }
}
