namespace Utilities.Grids
{
    /// <summary>
    /// A cell of a square grid: column X and row Y.
    /// </summary>
    public readonly struct Cell
    {
        public readonly int X;
        public readonly int Y;

        public Cell(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"({X}, {Y})";
        }
    }
}
