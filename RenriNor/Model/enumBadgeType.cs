/*
 * Lists badge print layouts, each with a Description holding its display text; values start at 1,
 * and the last layout puts six badges on one sheet.
 */
using System;
using System.ComponentModel;

namespace RenriNor.Model
{
    public enum enumBadgeType
    {
        [Description("Single Badge 3\" x 4\"")]
        Badge_1x1_3inx4in = 1,
        [Description("Single Badge 4\" x 6\"")]
        Badge_1x1_4inx6in = 2,
        [Description("Single Badge 2.125\" x 3.8125\"")]
        Badge_1x1_2125inx38125in = 3,
        [Description("Six badges in a single sheet (3\" x 4\")")]
        Badge_2x3_3inx4in = 4
    }
}
