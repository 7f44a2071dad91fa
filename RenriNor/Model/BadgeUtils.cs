/*
 * Maps a badge layout type to its page and badge dimensions in centimetres, and converts
 * centimetres to WPF pixels. getBadgeTypeDetails starts from a default 21.59 × 27.94 cm page (8.5
 * × 11 in) with zero badge size and counts, then overwrites fields for the matching type. The
 * single-badge types shrink the page to exactly the badge. The 2x3 type keeps the default page and
 * tiles badges on it.
 */
using RenriNor.Model;

namespace RenriNor.Model
{
    public class BadgeUtils
    {
        public static clsBadgeDetail getBadgeTypeDetails(enumBadgeType type)
        {
            #region default badge

            // No case sets rowSpacing or colSpacing, so both stay 0 for every type.
            clsBadgeDetail badge = new clsBadgeDetail()
            {
                badgeHeight = 0,
                badgeWidth = 0,
                pageWidth = 21.59,
                pageHeight = 27.94,
                badgePerRow = 0,
                rowPerPage = 0,
                rowSpacing = 0,
                colSpacing = 0
            };
            #endregion

            // An enum value with no case skips the switch and returns the defaults: zero badge
            // size and zero badges per row and per page.
            switch (type)
            {
                #region  1x1 - 3x4

                case enumBadgeType.Badge_1x1_3inx4in:
                    {
                        // Values are inches times 2.54: 3 in gives 7.62 cm and 4 in gives 10.16
                        // cm. The page equals the badge, so one badge fills it.
                        badge.badgeHeight = 7.62;
                        badge.badgeWidth = 10.16;
                        badge.pageHeight = 7.62;
                        badge.pageWidth = 10.16;
                        badge.badgePerRow = 1;
                        badge.rowPerPage = 1;
                        break;
                    }
                    #endregion
                #region  1x1 - 2.125in x 3.8125in

                case enumBadgeType.Badge_1x1_2125inx38125in:
                    {
                        // 2.125 in × 2.54 = 5.3975 cm and 3.8125 in × 2.54 = 9.68375 cm, again
                        // with the page sized to the badge.
                        badge.badgeHeight = 5.3975;
                        badge.badgeWidth = 9.68375;
                        badge.pageHeight = 5.3975;
                        badge.pageWidth = 9.68375;
                        badge.badgePerRow = 1;
                        badge.rowPerPage = 1;
                        break;
                    }
                    #endregion
                #region  2x3 - 3x4

                // The page stays at 21.59 × 27.94. Two 10.16 cm badges take 20.32 cm across and
                // three 7.62 cm rows take 22.86 cm down, so six badges fit on one page.
                case enumBadgeType.Badge_2x3_3inx4in:
                    {
                        badge.badgeHeight = 7.62;
                        badge.badgeWidth = 10.16;
                        badge.badgePerRow = 2;
                        badge.rowPerPage = 3;
                        break;
                    }
                    #endregion
                #region  1x1 - 4x6

                case enumBadgeType.Badge_1x1_4inx6in:
                    {
                        badge.badgeHeight = 10.16;
                        badge.badgeWidth = 15.24;
                        badge.pageHeight = 10.16;
                        badge.pageWidth = 15.24;
                        badge.badgePerRow = 1;
                        badge.rowPerPage = 1;
                        break;
                    }
                    #endregion
            }

            return badge;
        }

        // WPF units are 96 to the inch, so 2.54 cm is 96 px.
        public static class PixelUnitFactor
        {
            /// <summary>
            /// Example: a 10.16 cm badge width is 10.16 / 2.54 × 96 = 384 px.
            /// </summary>
            public static double CmToPx(double cm) { return cm / 2.54 * 96; }
        }
    }
}
