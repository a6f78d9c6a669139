/*
 * Value object with a staple count and position, sent with CloseDeliver. Equality compares both
 * properties, the hash XORs their hashes, and the copy constructor duplicates both.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public class StapleSettings
    {
        #region Members

        public int NumberOfStaples { get; set; }

        /// <summary>
        /// Starts at the StaplePosition member with underlying value 0, as for any enum default.
        /// </summary>
        public StaplePosition StaplePosition { get; set; }


        #endregion

        #region Constructors

        public StapleSettings()
        {
        }

        /// <summary>
        /// A null orig throws NullReferenceException on the first property read.
        /// </summary>
        public StapleSettings(StapleSettings orig)
        {
                this.NumberOfStaples = orig.NumberOfStaples;
                this.StaplePosition = orig.StaplePosition;
            }

        #endregion

        #region Object overrides

        public override int GetHashCode()
        {
            // XOR with the leading 0 changes nothing; e.g. NumberOfStaples 3 contributes 3, which
            // is combined with the position's hash.
            return 0
            ^ this.NumberOfStaples.GetHashCode()
            ^ this.StaplePosition.GetHashCode()
            ;
        }

        /// <summary>
        /// False for null and for any object that is not a StapleSettings.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is StapleSettings && this == (StapleSettings)obj;
        }
        #endregion

        #region Equality operators

        public static bool operator ==(StapleSettings lhs, StapleSettings rhs)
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

                // The leading true only starts the chain; both properties must match.
                return true
                        && (lhs.NumberOfStaples == rhs.NumberOfStaples)
                && (lhs.StaplePosition == rhs.StaplePosition)
                        ;
        }

        public static bool operator !=(StapleSettings lhs, StapleSettings rhs)
        {
            return !(lhs == rhs);
        }
        #endregion

        #region ToString

        /// <summary>
        /// Gives e.g. "StapleSettings; number_of_staples=2; staple_position=..." with the enum
        /// printed by name when it matches a member.
        /// </summary>
        public override string ToString()
        {
                var sb = new System.Text.StringBuilder ();
                    sb.Append("StapleSettings");
                    sb.Append("; number_of_staples=");
                    sb.Append(this.NumberOfStaples.ToString());
                    sb.Append("; staple_position=");
                    sb.Append(this.StaplePosition.ToString());
                return sb.ToString();
            }

        #endregion
    }
}
