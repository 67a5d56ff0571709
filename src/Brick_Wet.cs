/// <summary>
/// A Block subclass that adds no members or behaviour of its own.
/// </summary>
public class Brick_Wet : Block
{
}
