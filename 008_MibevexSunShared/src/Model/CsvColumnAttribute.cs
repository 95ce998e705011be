using System;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Names the CSV column that a property is written to and read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CsvColumnAttribute : Attribute
    {
        public CsvColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
