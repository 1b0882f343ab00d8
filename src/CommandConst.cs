/// <summary>
/// Declares a sealed class that has no fields, methods or other members.
/// </summary>
public sealed class CommandConst
{
}
