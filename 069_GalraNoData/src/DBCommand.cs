using System;
using System.Data;
using System.Data.Common;

namespace GalraNo.Data
{
    /// <summary>
    /// A command on a database client's connection.
    /// </summary>
    public class DBCommand : IDisposable
    {
        private readonly DbCommand command;

        /// <summary>
        /// The type a parameter is bound as, when the value alone does not tell it.
        /// </summary>
        public enum DbDataTypes
        {
            String,
            VarChar,
            Int
        }

        internal DBCommand(DbCommand command)
        {
            this.command = command;
        }

        public CommandType CommandType
        {
            get { return command.CommandType; }
            set { command.CommandType = value; }
        }

        public object ExecuteScalar()
        {
            return command.ExecuteScalar();
        }

        public IDataReader ExecuteReader()
        {
            return command.ExecuteReader();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return command.ExecuteReader(behavior);
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }
}
