using System;
using System.Reflection;

namespace BrimerelFisher.Foundation
{
    /// <summary>
    /// A text describing an enum member, such as the operation an error category stands for. It
    /// is in the BrimerelFisher.Foundation namespace so that the enums of every Foundation
    /// namespace find it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CustomizedDescriptionAttribute : Attribute
    {
        public CustomizedDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        /// <summary>
        /// The description of the member with this value (of any of its names that has one); the
        /// value's name when no member has a description.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Equals(field.GetValue(null), value))
                {
                    var attribute = (CustomizedDescriptionAttribute)GetCustomAttribute(field, typeof(CustomizedDescriptionAttribute));
                    if (attribute != null)
                    {
                        return attribute.Description;
                    }
                }
            }
            return value.ToString();
        }
    }
}
