/*
 * Base for icon animation commands. Play starts the DOTween sequence that the subclass returns and
 * keeps it until the sequence is killed. Finished is true when no active sequence is held,
 * including before Play and after a kill, or when the sequence has completed.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands {
    public abstract class IconAnimationCommandBase {
        protected IconAnimatorController _iconAnimatorController;
        private Sequence _sequence;

        protected abstract Sequence PlayAnimation();

        public bool Finished => !_sequence.IsActive() || _sequence.IsComplete();

        protected IconAnimationCommandBase(IconAnimatorController iconAnimatorController) {
            _iconAnimatorController = iconAnimatorController;
        }

        public void Play() {
            _sequence = PlayAnimation();
            if (_sequence != null)
                _sequence.onKill += OnSequenceKilled;
        }

        private void OnSequenceKilled() {
            _sequence = null;
        }
    }
}
