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

        public SmartParam(string name, object value, DBCommand.DbDataTypes dataType)
            : this(name, value, dataType, ParameterDirection.Input)
        {
        }

        public SmartParam(string name, object value, DBCommand.DbDataTypes dataType, ParameterDirection direction)
            : this(name, value, direction)
        {
            DataType = dataType;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; private set; }

        /// <summary>
        /// The type the parameter is bound as; none lets the value decide.
        /// </summary>
        public DBCommand.DbDataTypes? DataType { get; private set; }
    }
}
