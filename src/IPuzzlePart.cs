/// <summary>
/// Marks a piece that reports to its puzzle through Puzzle.OnUpdate.
/// </summary>
public interface IPuzzlePart
{
}
