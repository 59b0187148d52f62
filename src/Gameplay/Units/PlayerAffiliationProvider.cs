/*
 * Builds the player's affiliation provider, seeded with the starting affiliations from the
 * injected SquadsConfig's group draft.
 */
using Gameplay.Units.Player;
using Zenject;

namespace Gameplay.Units
{
    public class PlayerAffiliationProvider : AffiliationProvider
    {
        [Inject]
        public PlayerAffiliationProvider(SquadsConfig squadsConfig) : base(squadsConfig.GroupDraft.StartingAffiliation)
        {
        }
    }
}
