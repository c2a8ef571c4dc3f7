/*
 * A XAML markup extension that turns an enum type into a list of its member values for use as a
 * binding source. The type comes from the constructor or from EnumType, and ProvideValue builds a
 * new list on each call.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Markup;

namespace PluginResources.viewModels.helpers
{
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;
        public Type EnumType // Solution to set the enumtype in code behind!
        {
            get { return this._enumType; }
            set
            {
                // Only a change is checked. Null is accepted here and rejected later by
                // ProvideValue, while a type that is neither an enum nor a Nullable of one throws
                // at once.
                if (value != this._enumType)
                {
                    if (null != value)
                    {
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;
                        if (!enumType.IsEnum)
                            throw new ArgumentException("Type must be for an Enum.");
                    }
                    this._enumType = value;
                }
            }
        }

        public EnumBindingSourceExtension() { }

        public EnumBindingSourceExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (this._enumType == null)
                throw new InvalidOperationException("The EnumType must be specified.");

            // A Nullable form lists the members of its enum.
            Type enumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;
            var enumValues = new ArrayList();
            foreach (FieldInfo fi in enumType.GetFields())
            {
                // GetFields also returns the enum's instance field value__, which holds the
                // underlying number; skipping it leaves only the named members.
                if (!fi.Name.Equals("value__"))
                {
                    enumValues.Add(Enum.Parse(enumType, fi.Name));

                }
            }

            return enumValues;
        }
    }
}
