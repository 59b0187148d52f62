/*
 * MonoBehaviour that stores the Character passed to SetSoldier, alongside a serialized tooltip
 * trigger reference.
 */
using Gameplay.Units.Characters;
using UI.Tooltips;
using UnityEngine;

public class SquadMemberSign : MonoBehaviour
{
    [SerializeField] private TooltipTriggerUI tooltipTrigger;

    private Character _soldier;

    private void Awake()
    {
    }

    public void SetSoldier(Character soldier)
    {
        _soldier = soldier;
    }
}
