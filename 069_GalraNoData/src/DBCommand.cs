/*
 * Wraps one ADO.NET command made by DatabaseClient.CreateDBCommand, so it already carries the
 * client's connection, transaction, text and parameters. Callers may set CommandType, then read a
 * scalar or a reader, and dispose the wrapper to dispose the command.
 */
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
        /// <summary>
        /// The database type a parameter is bound as.
        /// </summary>
        public enum DbDataTypes
        {
            /// <summary>
            /// Each member is the DbType it binds as; INTEGER and VARCHAR are second names with the
            /// same values as Int and VarChar.
            /// </summary>
            String = DbType.String,
            VarChar = DbType.AnsiString,
            Int = DbType.Int32,
            GUIDType = DbType.Guid,
            INTEGER = DbType.Int32,
            VARCHAR = DbType.AnsiString
        }

        private readonly DbCommand command;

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
