// Stand-in for the Oracle storage settings, number mappings and error helper of Devart's Oracle
// driver (Devart.Data.Oracle, not served), as the metadata query builder in
// Devart.Data.Oracle.Entity uses them.
namespace Devart.Data.Oracle
{
    public enum OracleServerType
    {
        OracleServer,
        Sql92
    }

    public class OracleStorage
    {
        public OracleServerType ServerType { get; set; }

        public bool UseRecyclebin { get; set; }

        public bool SecurityCheck { get; set; }
    }

    public enum OracleNumberType
    {
        Integer,
        Float
    }

    public class OracleNumberMapping
    {
        public OracleNumberType NumberType { get; set; }

        public int FromPrecision { get; set; }

        public int ToPrecision { get; set; }

        public Type ValueType { get; set; }
    }

    public class OracleNumberMappingCollection : List<OracleNumberMapping>
    {
        public void Add(OracleNumberType numberType, int precision, Type valueType)
        {
            Add(numberType, precision, precision, valueType);
        }

        public void Add(OracleNumberType numberType, int fromPrecision, int toPrecision, Type valueType)
        {
            Add(new OracleNumberMapping { NumberType = numberType, FromPrecision = fromPrecision, ToPrecision = toPrecision, ValueType = valueType });
        }
    }

    public static class OracleExceptionHelper
    {
        public static NotSupportedException GetNotSupportedException(OracleServerType serverType)
        {
            return new NotSupportedException($"Server type {serverType} is not supported.");
        }
    }
}
