/*
 * Behaviour-tree condition that is met when the wrapped character reports itself dead, checked
 * again on every evaluation.
 */
using Gameplay.Units.Characters;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.IndividualAI.Conditions
{
 public class IsCharacterDead : Condition
 {
  private readonly Character _character;

  public IsCharacterDead(Character character)
  {
   _character = character;
  }

  protected override bool Met() => _character.IsDead();
 }
}
