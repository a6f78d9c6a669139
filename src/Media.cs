/*
 * Value object describing the media of one sheet, sent with each AddSheet. Two instances are equal
 * when all ten properties match, with strings compared by value; the hash XORs the same
 * properties, so equal objects hash alike. The three string properties start as empty strings but
 * may be set to null, which equality, hashing and ToString each handle.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public class Media
    {
        #region Members

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string Name { get; set; } = "";

        public string Type { get; set; } = "";

        /// <summary>
        /// IsTab and IsInsert are independent flags; nothing here stops both being true.
        /// </summary>
        public bool IsTab { get; set; }

        public bool IsInsert { get; set; }

        /// <summary>
        /// Width, Length and Weight are plain integers; no unit or range is checked here.
        /// </summary>
        public int Width { get; set; }

        public int Length { get; set; }

        public int Weight { get; set; }

        public string ColorName { get; set; } = "";

        /// <summary>
        /// PunchCount and CycleLength are carried as given; AddSheet sends its own cyclicIndex
        /// alongside the media.
        /// </summary>
        public int PunchCount { get; set; }

        public int CycleLength { get; set; }


        #endregion

        #region Constructors

        public Media()
        {
		}

		/// <summary>
		/// Copies every property; strings are immutable, so sharing them does not tie the copy to
		/// the original, and a null orig throws NullReferenceException.
		/// </summary>
		public Media(Media orig)
		{
                this.Name = orig.Name;
                this.Type = orig.Type;
                this.IsTab = orig.IsTab;
                this.IsInsert = orig.IsInsert;
                this.Width = orig.Width;
                this.Length = orig.Length;
                this.Weight = orig.Weight;
                this.ColorName = orig.ColorName;
                this.PunchCount = orig.PunchCount;
                this.CycleLength = orig.CycleLength;
            }

        #endregion

        #region Object overrides

        /// <summary>
        /// Null strings are skipped, not hashed, while an empty string is hashed like any other
        /// string. The hash also changes whenever a property changes, so an
        /// instance should not be mutated while it is a dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR ignores order but lets equal parts cancel: Int32 hashes to its own value, so
            // Width 210 and Length 210 contribute 210 ^ 210 = 0, and IsTab and IsInsert both true
            // cancel likewise.
            int hash = 0;
                if (this.Name != null)
                {
                    hash ^= this.Name.GetHashCode();
                }
                        if (this.Type != null)
                {
                    hash ^= this.Type.GetHashCode();
                }
                        hash ^= this.IsTab.GetHashCode();
                hash ^= this.IsInsert.GetHashCode();
                hash ^= this.Width.GetHashCode();
                hash ^= this.Length.GetHashCode();
                hash ^= this.Weight.GetHashCode();
                        if (this.ColorName != null)
                {
                    hash ^= this.ColorName.GetHashCode();
                }
                        hash ^= this.PunchCount.GetHashCode();
                hash ^= this.CycleLength.GetHashCode();
        return hash;
        }

        /// <summary>
        /// The type test returns false for null and non-Media objects before the field comparison
        /// in operator ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Media && this == (Media)obj;
        }
        #endregion

        #region Equality operators

        /// <summary>
        /// Strings compare by value with ==, and null equals only null.
        /// </summary>
        public static bool operator ==(Media lhs, Media rhs)
        {
                // If both are null, or both are same instance, return true.
                if (System.Object.ReferenceEquals(lhs, rhs))
                    return true;

                // If one is null, but not both, return false.
                if (((object)lhs == null) || ((object)rhs == null))
                    return false;

                // String == compares contents ordinally, so two null names are equal and a null
                // name differs from an empty one.
                return lhs.Name == rhs.Name
                    && lhs.Type == rhs.Type
                    && lhs.IsTab == rhs.IsTab
                    && lhs.IsInsert == rhs.IsInsert
                    && lhs.Width == rhs.Width
                    && lhs.Length == rhs.Length
                    && lhs.Weight == rhs.Weight
                    && lhs.ColorName == rhs.ColorName
                    && lhs.PunchCount == rhs.PunchCount
                    && lhs.CycleLength == rhs.CycleLength
                    ;
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators cannot disagree.
        /// </summary>
        public static bool operator !=(Media lhs, Media rhs)
        {
            return !(lhs == rhs);
        }
        #endregion

        #region ToString

        /// <summary>
        /// Builds one line of name=value pairs separated by semicolons, e.g. "Media; name=A4;
        /// type=plain; is_tab=False; ...", with null strings shown as 'none' in quotes.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder ();
                sb.Append("Media");
                if (this.Name != null)
                {
                    sb.Append ("; name=");
                    sb.Append(this.Name.ToString());
                }
                else
                {
                    sb.Append ("; name='none'");
                }
                            if (this.Type != null)
                {
                    sb.Append ("; type=");
                    sb.Append(this.Type.ToString());
                }
                else
                {
                    sb.Append ("; type='none'");
                }
                            sb.Append("; is_tab=");
                sb.Append(this.IsTab.ToString());
                sb.Append("; is_insert=");
                sb.Append(this.IsInsert.ToString());
                sb.Append("; width=");
                sb.Append(this.Width.ToString());
                sb.Append("; length=");
                sb.Append(this.Length.ToString());
                sb.Append("; weight=");
                sb.Append(this.Weight.ToString());
                                if (this.ColorName != null)
                {
                    sb.Append ("; color_name=");
                    sb.Append(this.ColorName.ToString());
                }
                else
                {
                    sb.Append ("; color_name='none'");
                }
                            sb.Append("; punch_count=");
                sb.Append(this.PunchCount.ToString());
                sb.Append("; cycle_length=");
                sb.Append(this.CycleLength.ToString());
            return sb.ToString();
        }

        #endregion
    }
}
