namespace Util
{

/// <summary>
/// An object to stick two other objects into and put somewhere
/// </summary>
public class Pair<FType, SType>
{
    /// <summary>
    /// Both fields keep their type defaults until set.
    /// </summary>
    public Pair() {}

    public Pair(FType first, SType second)
    {
        first_ = first;
        second_ = second;
    }

    public FType first_;

    public SType second_;
};

}
