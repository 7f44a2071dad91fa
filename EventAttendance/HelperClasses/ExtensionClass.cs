/*
 * Extension helpers that find the first day of a date's week, write a GDI image to bytes or Base64
 * text, and read the Description attribute of an enum member.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace EventAttendance.HelperClasses
{
    static class ExtensionClass
    {

        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // The modulo keeps the day count between 0 and 6: for a Sunday with Monday as the
            // start, (7 + (0 − 1)) % 7 = 6, so it steps back six days, and the result is cut to
            // midnight.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        public static byte[] GetImageInBytes(this System.Drawing.Image img, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                // A null format keeps the image in its own RawFormat.
                if (format == null)
                {
                    img.Save(ms, img.RawFormat);
                    return ms.ToArray();
                }
                else
                {
                    img.Save(ms, format);
                    return ms.ToArray();
                }
            }
        }

        public static string GetImageInBase64(this System.Drawing.Image img, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                // A null format keeps the image in its own RawFormat before the bytes are
                // Base64-encoded.
                if (format == null)
                {
                    img.Save(ms, img.RawFormat);
                    return Convert.ToBase64String(ms.ToArray());
                }
                else
                {
                    img.Save(ms, format);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Returns null when the value is not a single named member, such as an undefined number,
        /// or when that member has no DescriptionAttribute.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }
    }
}
