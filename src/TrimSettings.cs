/*
 * Value object carrying a trimming mode and a trim width and height, sent with CloseDeliver.
 * Equality needs all three properties to match, the hash XORs their hashes, and ToString lists
 * them under snake_case labels.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public class TrimSettings
    {
        #region Members

        public Trimming Trimming { get; set; }

        /// <summary>
        /// TrimWidth and TrimHeight are plain integers with no unit or range check here.
        /// </summary>
        public int TrimWidth { get; set; }

        public int TrimHeight { get; set; }


        #endregion

        #region Constructors

        public TrimSettings()
        {
        }

        /// <summary>
        /// Copies all three properties; a null orig throws NullReferenceException.
        /// </summary>
        public TrimSettings(TrimSettings orig)
        {
                this.Trimming = orig.Trimming;
                this.TrimWidth = orig.TrimWidth;
                this.TrimHeight = orig.TrimHeight;
            }

        #endregion

        #region Object overrides

        public override int GetHashCode()
        {
            // Int32 hashes to its own value, so TrimWidth 100 and TrimHeight 100 cancel to 0 and
            // only the Trimming hash remains.
            return 0
            ^ this.Trimming.GetHashCode()
            ^ this.TrimWidth.GetHashCode()
            ^ this.TrimHeight.GetHashCode()
            ;
        }

        public override bool Equals(object obj)
        {
            // False for null and for objects of other types.
            return obj is TrimSettings && this == (TrimSettings)obj;
        }
        #endregion

        #region Equality operators

        public static bool operator ==(TrimSettings lhs, TrimSettings rhs)
        {
            // If both are null, or both are same instance, return true.
                if (System.Object.ReferenceEquals(lhs, rhs))
                {
                    return true;
                }

                // If one is null, but not both, return false.
                if (((object)lhs == null) || ((object)rhs == null))
                {
                    return false;
                }

                // All three comparisons must hold; the leading true only starts the chain.
                return true
                        && (lhs.Trimming == rhs.Trimming)
                && (lhs.TrimWidth == rhs.TrimWidth)
                && (lhs.TrimHeight == rhs.TrimHeight)
                        ;
        }

        public static bool operator !=(TrimSettings lhs, TrimSettings rhs)
        {
            return !(lhs == rhs);
        }
        #endregion

        #region ToString

        /// <summary>
        /// Produces e.g. "TrimSettings; trimming=...; trim_width=100; trim_height=100".
        /// </summary>
        public override string ToString()
        {
                var sb = new System.Text.StringBuilder ();
                    sb.Append("TrimSettings");
                    sb.Append("; trimming=");
                    sb.Append(this.Trimming.ToString());
                    sb.Append("; trim_width=");
                    sb.Append(this.TrimWidth.ToString());
                    sb.Append("; trim_height=");
                    sb.Append(this.TrimHeight.ToString());
                return sb.ToString();
            }

        #endregion
    }
}
