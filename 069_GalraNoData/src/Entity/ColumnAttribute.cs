using System;

namespace GalraNo.iFX.Data.Entity
{
    /// <summary>
    /// Names the database column that a property of an entity is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
