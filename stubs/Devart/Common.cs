// Stand-in for the shared helpers of Devart's drivers (Devart.Common, Devart.Common.Entity, not
// served) that the Oracle metadata query builder in Devart.Data.Oracle.Entity uses.
namespace Devart.Common
{
    [Flags]
    public enum PrivilegeFlags
    {
        None = 0,
        SelectAnyTable = 1,
        ExecuteAnyProcedure = 2,
        PlainTableSelect = 4,
        ViewSelect = 8,
        ExecuteGrant = 16
    }

    public class SelectTable
    {
        // The callers pass String.Empty as the third argument and never read it back.
        public SelectTable(string schema, string name, string unused)
        {
            Schema = schema;
            Name = name;
        }

        public string Schema { get; }

        public string Name { get; }
    }
}

namespace Devart.Common.Entity
{
    public enum SpatialDataMode
    {
        Geometry,
        Geography,
        Detect
    }

    public static class ArgumentGuard
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public class SqlSyntax
    {
        public static SqlSyntax Instance { get; } = new SqlSyntax();

        public new string Equals
        {
            get { return " = "; }
        }

        public string NotEq
        {
            get { return " <> "; }
        }

        public string Less
        {
            get { return " < "; }
        }

        public string LessEq
        {
            get { return " <= "; }
        }

        public string ValuesDelimiter
        {
            get { return ", "; }
        }
    }
}
