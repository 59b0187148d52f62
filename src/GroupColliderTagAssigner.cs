/*
 * Tags a group's object as "Soldier" when the group's fraction is Player. The other known
 * fractions leave the tag untouched. Any unlisted fraction value throws in Awake.
 */
using Gameplay.Units;
using UnityEngine;

public class GroupColliderTagAssigner : MonoBehaviour
{
    [SerializeField] private Group group;
   
    private void Awake()
    {
        switch (group.Fraction)
        {
            case Fraction.Player:
                // Unity throws if the tag is not defined in the project's tag list.
                SetTag("Soldier");
                break;
            case Fraction.Infected:
            case Fraction.Bandits:
            case Fraction.Army:
            case Fraction.Survivors:
            case Fraction.Immigrants:
                break;
            default:
                // A newly added Fraction value must be listed here, or Awake fails.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private void SetTag(string tagName)
    {
        gameObject.tag = tagName;
    }
}
