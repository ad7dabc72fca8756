using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public static class Extensions
    {
        /// <summary>
        /// Gets the flags of the enum type that are set in the given value.
        /// </summary>
        public static IEnumerable<T> GetFlags<T>(this Enum e) => Enum.GetValues(e.GetType()).Cast<Enum>().Where(e.HasFlag).Cast<T>();

        /// <summary>
        /// Gets description string from value.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // Uses the runtime enum type, so boxed values of any enum work.
            Type type = value.GetType();
            // Returns null for combined flag values or undefined numbers, which then yield null
            // below.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo fieldInfo = type.GetField(name);
                if (fieldInfo != null)
                {
                    if (Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                    {
                        return attr.Description;
                    }
                }
            }

            // Null, not the enum name, when no Description attribute is present; callers must
            // handle it.
            return null;
        }
    }
}
