using System.Data;

namespace GalraNo.Data
{
    /// <summary>
    /// A named parameter of a SQL statement.
    /// </summary>
    public class SmartParam
    {
        public SmartParam(string name, object value)
            : this(name, value, ParameterDirection.Input)
        {
        }

        public SmartParam(string name, object value, ParameterDirection direction)
        {
            Name = name;
            Value = value;
            Direction = direction;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; private set; }
    }
}
