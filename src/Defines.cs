/// <summary>
/// Holds one compile-time constant, the module name in upper case.
/// </summary>
internal struct Defines
{
    public const string ModuleName = "DURATIONI";
}
