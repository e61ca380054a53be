/// <summary>
/// The four directions of the crossword: the way a word runs from a letter, and the side a dragged
/// letter hits.
/// </summary>
public enum Dir
{
    Up,
    Down,
    Left,
    Right
}
