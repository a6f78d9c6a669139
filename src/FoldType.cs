/*
 * Fold kinds for a sheet, numbered 0 to 8 and sent as 32-bit integers.
 */
namespace Ixvera.IFace.DurationI
{
    public enum FoldType : int
    {
                /// <summary>
                /// Zero, the enum's default value, means no folding.
                /// </summary>
                FoldingNone = 0 ,
                FoldingZFold = 1 ,
                FoldingVFold = 2 ,
                FoldingGateFold = 3 ,
                FoldingSimpleGateFold = 4 ,
                FoldingParallelFold = 5 ,
                FoldingTriFoldIn = 6 ,
                FoldingTriFoldOut = 7 ,
                FoldingZFoldLargeSheetsOnly = 8 ,
	}
}
