/// <summary>
/// Lists the eight action kinds a button can stand for.
/// </summary>
public enum ButtonType
{
    Destroy,
    Adapt,
    Search,
    Leave,
    Repair,
    Deconstruct,
    Demolish,
    Deadapt
}
