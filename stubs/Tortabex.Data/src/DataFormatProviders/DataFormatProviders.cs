// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.DataFormatProviders
{
    /// <summary>Encodes and decodes values of one type; reads consume exactly what writes produced.</summary>
    public interface IDataFormatProvider
    {
        object FromStream(IDatabase caller, Stream source);
        void ToStream(IDatabase caller, Stream target, object value);
        Type GetValueType();
    }

    /// <summary>Names the <see cref="IDataFormatProvider"/> used to store the tagged type.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public sealed class DSAutoDataLayoutTypeAttribute : Attribute
    {
        public DSAutoDataLayoutTypeAttribute(Type formatterType)
        {
            FormatterType = formatterType;
        }

        public Type FormatterType { get; private set; }
    }

    /// <summary>Chooses the format provider of a value type.</summary>
    public class DataFormatsManager
    {
        private static readonly DataFormatsManager systemManager = new DataFormatsManager();
        private readonly Dictionary<Type, IDataFormatProvider> providers = BuiltInProviders.Create();

        private DataFormatsManager()
        {
        }

        public static DataFormatsManager SystemManager
        {
            get { return systemManager; }
        }

        /// <summary>
        /// Lookup order: [DSAutoDataLayoutType] (formatter created on first use), built-in types,
        /// enums through their underlying type; otherwise <see cref="NotSupportedException"/>.
        /// </summary>
        public IDataFormatProvider GetFormatProvider(Type valueType)
        {
            if (valueType == null)
                throw new ArgumentNullException("valueType");
            lock (providers)
            {
                IDataFormatProvider provider;
                if (providers.TryGetValue(valueType, out provider))
                    return provider;
                var attribute = (DSAutoDataLayoutTypeAttribute)Attribute.GetCustomAttribute(valueType, typeof(DSAutoDataLayoutTypeAttribute), false);
                if (attribute != null)
                    provider = (IDataFormatProvider)Activator.CreateInstance(attribute.FormatterType);
                else if (valueType.IsEnum)
                    provider = new EnumProvider(valueType, GetFormatProvider(Enum.GetUnderlyingType(valueType)));
                else
                    throw new NotSupportedException("No data format provider for " + valueType.FullName + ".");
                providers[valueType] = provider;
                return provider;
            }
        }
    }
}
