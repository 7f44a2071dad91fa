/*
 * Describes a saved badge design (name, last-modified time, layout type) and the page grid that a
 * layout type resolves to, in centimetres.
 */
using System;

namespace RenriNor.Model
{
    public class clsBadge : ICloneable
    {
        public string name { get; set; }
        public DateTime lastModified { get; set; }
        public enumBadgeType type { get; set; }

        /// <summary>
        /// Copies all three properties into a new instance, so changing the copy leaves the
        /// original unchanged.
        /// </summary>
        public object Clone()
        {
            return new clsBadge()
            {
                name = this.name,
                lastModified = this.lastModified,
                type = this.type
            };
        }
    }

    public class clsBadgeDetail
    {
        public double rowSpacing, colSpacing;
        public double badgeHeight, badgeWidth;  
        public double pageHeight, pageWidth;
        /// <summary>
        /// Their product is the number of badges per page; for example, 2 × 3 = 6.
        /// </summary>
        public int badgePerRow, rowPerPage;
    }
}
