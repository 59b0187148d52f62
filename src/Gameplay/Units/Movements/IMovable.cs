namespace Gameplay.Units.Movements
{
    public interface IMovable
    {
        CharacterMovement Movement { get; }
    }
}
