// Stand-in for the Jet OLE DB provider, which Mono lacks: the members that the service calls,
// handing its SQL and ? parameters on to SQLite (Mono.Data.Sqlite); Courses.MDB is a SQLite file.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        public string ConnectionString;
        internal SqliteConnection sqlite;

        public void Open()
        {
            string file = (string)new DbConnectionStringBuilder { ConnectionString = ConnectionString }["Data Source"];
            if (!File.Exists(file))
                throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            sqlite = new SqliteConnection("Data Source=" + file);
            sqlite.Open();
        }

        public void Close()
        {
            if (sqlite != null)
                sqlite.Close();
        }
    }

    public class OleDbDataAdapter
    {
        public SqliteCommand SelectCommand;
        private OleDbConnection conn;

        public OleDbDataAdapter(string sqlStr, OleDbConnection conn)
        {
            SelectCommand = new SqliteCommand(sqlStr);
            this.conn = conn;
        }

        public int Fill(DataSet ds, string srcTable)
        {
            SelectCommand.Connection = conn.sqlite;
            return new SqliteDataAdapter(SelectCommand).Fill(ds, srcTable);
        }
    }
}
