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

        public SmartParam(string name, object value, DBCommand.DbDataTypes type)
            : this(name, value, type, ParameterDirection.Input)
        {
        }

        public SmartParam(string name, object value, DBCommand.DbDataTypes type, ParameterDirection direction)
            : this(name, value, direction)
        {
            Type = type;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The type the parameter is bound as; none lets the value decide.
        /// </summary>
        public DBCommand.DbDataTypes? Type { get; private set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; private set; }
    }
}
