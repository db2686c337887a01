using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraNo.Data;

namespace GalraNo.iFX.Data.Entity
{
    /// <summary>
    /// The rows of a table as entities: each property marked with a Column attribute takes the
    /// value of the column of that name, converted to the property's type. The rows are read when
    /// the helper is made.
    /// </summary>
    public class EntityHelper<T> : IEnumerable<T> where T : new()
    {
        private readonly List<T> entities = new List<T>();

        public EntityHelper(SmartDataTable table)
        {
            var columns = typeof(T).GetProperties()
                .Select(p => new { Property = p, Column = (ColumnAttribute)Attribute.GetCustomAttribute(p, typeof(ColumnAttribute)) })
                .Where(c => c.Column != null && table.HasColumn(c.Column.Name))
                .ToList();
            foreach (SmartRow row in table)
            {
                var entity = new T();
                foreach (var c in columns)
                {
                    c.Property.SetValue(entity, row[c.Column.Name].ConvertTo(c.Property.PropertyType), null);
                }

                entities.Add(entity);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return entities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
