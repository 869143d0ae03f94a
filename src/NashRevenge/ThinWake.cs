namespace NashRevenge
{
    /// <summary>
    /// Element type of Game1's Wakes list. Nothing adds to that list or reads it (the wakes are
    /// drawn with particle systems), so the type holds nothing.
    /// </summary>
    public class ThinWake
    {
    }
}
