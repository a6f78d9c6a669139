/*
 * Feed edges for a sheet, sent over the wire as 32-bit integers.
 */
namespace Ixvera.IFace.DurationI
{
    public enum FeedingDirection : int
    {
                LongEdge = 0 ,
                ShortEdge = 1 ,
                OutputDefault = 2 ,
	}
}
