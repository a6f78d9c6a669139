/*
 * Face orientations for delivered sheets, sent over the wire as 32-bit integer values.
 */
namespace Ixvera.IFace.DurationI
{
    public enum FaceOrientation : int
    {
                FaceOrientationUp = 0 ,
                FaceOrientationDown = 1 ,
                FaceOrientationOutputDefault = 2 ,
	}
}
