/*
 * Button that toggles the expedition view through the grid controller found in Start, passing the
 * opposite of ExpeditionView.Active; selecting it also resets the cursor to default unless a squad
 * cursor is active.
 */
using Gameplay.Units.Cursors;



namespace Expedition
{
    public class ExpeditionBtn : InteractableButton
    {
        private ExpeditionGridController _expeditionGridController;

        private void Start()
        {
            _expeditionGridController = FindObjectOfType<ExpeditionGridController>();
        }

        public void OpenExpedition()
        {
            _expeditionGridController.SetExpeditionState(!ExpeditionView.Active);
        }

        internal override void Select()
        {
            base.Select();

            if (GameInput.CursorsManager.CurrentCursor is SquadCursor) return;
            GameInput.CursorsManager.SelectDefaultCursor();
        }
    }
}
