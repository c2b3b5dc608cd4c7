/// <summary>
/// Three filter modes with fixed values 0 to 2, so integer casts stay stable.
/// </summary>
public enum ImageFilterMode
{
    Nearest = 0,
    Biliner = 1,
    Average = 2
}
