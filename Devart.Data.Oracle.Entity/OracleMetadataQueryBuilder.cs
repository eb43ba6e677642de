/*
 * Generates the SQL text of catalog queries that list tables, views and their columns for the
 * OracleServer or Sql92 server type, and throws for any other type. Each Build method picks a
 * template from EdmWizard.SchemaQueries and column expressions by the storage's ServerType. It
 * then composes a condition from an OracleSchemaPrivileges object, lets an optional callback
 * append to it, and substitutes it into the template with String.Format. The column queries also
 * embed the branches of a SQL CASE that maps NUMBER precision and scale to CLR type names. Those
 * branches come from number mappings that are merged once from the connection and the defaults,
 * then cached in the builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity {
  /// <summary>
  /// Builds metadata queries for Oracle.
  /// </summary>
  internal class OracleMetadataQueryBuilder {
    /// <summary>
    /// Read only by the NumberMappings getter, on its first access.
    /// </summary>
    private OracleConnection _connection;
    private readonly OracleStorage _storage;
    /// <summary>
    /// Set to Geometry by the constructor and never reassigned, so with this constructor the Detect
    /// join and NVL2 expression are not emitted.
    /// </summary>
    private readonly SpatialDataMode _spatialMode;

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="storage"></param>
    public OracleMetadataQueryBuilder(OracleConnection connection, OracleStorage storage) {
      ArgumentGuard.IsNotNull(connection, "connection");
      ArgumentGuard.IsNotNull(storage, "storage");

      _connection = connection;
      _storage = storage;
      _spatialMode = SpatialDataMode.Geometry;
    }

    /// <summary>
    /// Connection.
    /// </summary>
    private OracleConnection Connection {
      get { return _connection; }
    }

    /// <summary>
    /// Cache of merged number mappings, filled on first use of NumberMappings and reused for every
    /// later query from this builder.
    /// </summary>
    private OracleNumberMappingCollection _numberMappings;
    /// <summary>
    /// Returns an SQL query for listing all available tables.
    /// </summary>
    /// <param name="filter">User privileges used for filtering.</param>
    /// <param name="action">Allows to modify query inside.</param>
    /// <returns>SQL query.</returns>
    public string BuildTablesQuery(OracleSchemaPrivileges filter, Action<StringBuilder, string, string> action) {
      var sb = new StringBuilder();

      // owner and tableName are SQL column expressions, not names. The same expressions go to the
      // privilege filter and to the callback, so added conditions refer to the columns the
      // template selects from.
      string queryTemplate, owner, tableName;
      if (_storage.ServerType == OracleServerType.OracleServer) {
        queryTemplate = EdmWizard.SchemaQueries.OracleTablesListQuery;
        owner = "OWNER";
        tableName = "TABLE_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Sql92) {
        queryTemplate = EdmWizard.SchemaQueries.Sql92TablesListQuery;
        owner = "RTRIM(TBLOWNER)";
        tableName = "RTRIM(TBLNAME)";
      }
      else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);

      #region Filtration

      // SELECT ANY TABLE gives a condition that is always true. With no individual table grants,
      // only the current user's objects pass. Otherwise the current user's objects OR any granted
      // table pass, wrapped in parentheses so later AND clauses bind to the whole group.
      if (filter.HasSelectAnyTable) {
        sb.Append("1");
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append("1");
      }
      else if (!filter.HasPlainTableSelect) {
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(this.CurrentUser);
      }
      else {
        sb.Append("(");
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.AppendFormat("{0} OR\r\n{1})", this.CurrentUser, filter.FormatTablesFilter(owner, tableName));
      }

      // Excludes rows whose DROPPED column is 'YES' when the storage asks for it.
      if (_storage.UseRecyclebin) {
        sb.Append("\r\nAND DROPPED != 'YES'");
      }

      #endregion Filtration

      // The callback runs after the built-in filter, so any text it appends follows that filter
      // and needs its own connective, such as AND.
      if (action != null) {
        action(sb, owner, tableName);
      }

      // The whole condition fills placeholder {0} of the template.
      return String.Format(queryTemplate, sb);
    }

    /// <summary>
    /// Returns an SQL query for listing all available views.
    /// </summary>
    /// <param name="filter">User privileges used for filtering.</param>
    /// <param name="action">Allows to modify query inside.</param>
    /// <returns>SQL query.</returns>
    public string BuildViewsQuery(OracleSchemaPrivileges filter, Action<StringBuilder, string, string> action) {
      var sb = new StringBuilder();

      // Both server types read the owner from an OWNER column; only the view-name column differs.
      string owner = "OWNER";
      string viewName;
      string queryTemplate;
      if (_storage.ServerType == OracleServerType.OracleServer) {
        queryTemplate = EdmWizard.SchemaQueries.OracleViewsListQuery;
        viewName = "VIEW_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Sql92) {
        queryTemplate = EdmWizard.SchemaQueries.Sql92ViewsListQuery;
        viewName = "NAME";
      }
      else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);

      #region Filtration

      // Sql92 gets a condition that is never true, so that query returns no views regardless of
      // privileges.
      if (_storage.ServerType == OracleServerType.Sql92) {
        sb.Append("1");
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append("0");
      }
      else if (filter.HasSelectAnyTable) {
        sb.Append("1");
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append("1");
      }
      else if (!filter.HasViewSelect) {
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(this.CurrentUser);
      }
      else {
        // The parentheses keep the OR group together, so a callback adding "AND ..." applies to
        // both the current-user and granted-views alternatives.
        sb.Append("(");
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.AppendFormat("{0} OR\r\n{1})", this.CurrentUser, filter.FormatViewsFilter(owner, viewName));
      }

      #endregion Filtration

      if (action != null) {
        action(sb, owner, viewName);
      }

      return String.Format(queryTemplate, sb);
    }

    /// <summary>
    /// Returns an SQL query for listing all columns of tables.
    /// </summary>
    /// <param name="filter">User privileges used for filtering.</param>
    /// <param name="action">Allows to modify query inside.</param>
    /// <returns>SQL query.</returns>
    public string BuildColumnsQuery(OracleSchemaPrivileges filter, Action<StringBuilder, string, string> action) {
      var sb = new StringBuilder();

      // The TAB. prefix matches the table alias used by the column-list templates; the GEOM and
      // IDCOL joins below also refer to TAB and COLS.
      string owner, tableName;
      if (_storage.ServerType == OracleServerType.OracleServer) {
        owner = "TAB.OWNER";
        tableName = "TAB.TABLE_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Sql92) {
        owner = "RTRIM(TAB.TBLOWNER)";
        tableName = "RTRIM(TAB.TBLNAME)";
      }
      else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);

      #region Filtration

      if (filter.HasSelectAnyTable) {
        sb.Append("1");
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append("1");
      }
      else if (!filter.HasPlainTableSelect) {
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(this.CurrentUser);
      }
      else {
        sb.Append("(");
        sb.Append(owner);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.AppendFormat("{0} OR\r\n   {1})", this.CurrentUser, filter.FormatTablesFilter(owner, tableName));
      }

      if (_storage.UseRecyclebin) {
        sb.Append("\r\nAND TAB.DROPPED != 'YES'");
      }

      #endregion Filtration

      if (action != null) {
        action(sb, owner, tableName);
      }

      // Template slots: {0} filter, {1} CASE branches for the data type, {2} extra joins, {3}
      // identity expression, {4} computed expression.
      string queryTemplate,
             dataType,
             spatialDataType,
             join, idCol,
             identity, isComputed;

      if (_storage.ServerType == OracleServerType.OracleServer) {
        queryTemplate = EdmWizard.SchemaQueries.OracleColumnsListQuery;
        dataType = this.PrepareTypeConversion(this.NumberMappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        // The SDO_GEOMETRY branch follows the number branches. In Detect mode it reads GEOM
        // columns, which exist only because of the join chosen below.
        spatialDataType = DbTypeConversionWithGeography("DATA_TYPE");

        switch (_spatialMode) {
          case SpatialDataMode.Geometry:
          case SpatialDataMode.Geography:
            join = String.Empty;
            break;
          case SpatialDataMode.Detect:
            // Joins spatial metadata so the type expression can tell geography from geometry by
            // the recorded SRID.
            join = " LEFT OUTER JOIN ALL_SDO_GEOM_METADATA GEOM\r\n    ON (TAB.OWNER = GEOM.OWNER\r\n       AND TAB.TABLE_NAME = GEOM.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = GEOM.COLUMN_NAME)";
            break;
          default:
            throw new InvalidOperationException();
        }

        // DECODE yields 1 for ALWAYS or BY DEFAULT and 0 otherwise, including when the outer join
        // finds no row and GENERATION_TYPE is NULL.
        if (_storage.SecurityCheck) {
          idCol = " LEFT OUTER JOIN ALL_TAB_IDENTITY_COLS IDCOL\r\n    ON (TAB.OWNER = IDCOL.OWNER\r\n       AND TAB.TABLE_NAME = IDCOL.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = IDCOL.COLUMN_NAME)";
          identity = "DECODE(IDCOL.GENERATION_TYPE, 'ALWAYS', 1, 'BY DEFAULT', 1, 0)";
          // Identity columns are also reported as computed, using the same expression.
          isComputed = identity;
        }
        else {
          identity = "0";
          isComputed = "0";
          idCol = String.Empty;
        }
      }
      else if (_storage.ServerType == OracleServerType.Sql92) {
        // Sql92 gets no spatial branch, no joins, and the constant 0 for identity and computed.
        queryTemplate = EdmWizard.SchemaQueries.Sql92ColumnsListQuery;
        dataType = this.PrepareTypeConversion(this.NumberMappings, "COLS.COLTYPE", "COLS.SYS9", "COLS.SYS10", false);
        spatialDataType = String.Empty;
        join = String.Empty;
        identity = "0";
        isComputed = "0";
        idCol = String.Empty;
      }
      else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);

      // The type branches and the spatial WHEN line share one slot, as do the two joins.
      return String.Format(queryTemplate,
                           sb,
                           dataType + spatialDataType,
                           join + idCol,
                           identity,
                           isComputed);
    }

    /// <summary>
    /// Returns an SQL query for listing all columns of views.
    /// </summary>
    /// <param name="filter">User privileges used for filtering.</param>
    /// <param name="tableName">Name of a table or view.</param>
    /// <param name="action">Allows to modify query inside.</param>
    /// <returns>SQL query.</returns>
    public string BuildViewColumnsQuery(OracleSchemaPrivileges filter, string tableName, Action<StringBuilder, string, string> action) {
      if (_storage.ServerType == OracleServerType.OracleServer) {
        var sb = new StringBuilder();

        #region Filtration

        // Same three-way privilege choice as the table queries, written with literal TAB.OWNER and
        // TAB.VIEW_NAME expressions and without the recyclebin condition.
        if (filter.HasSelectAnyTable) {
          sb.Append("1=1");
        }
        else if (!filter.HasPlainTableSelect) {
          sb.Append("TAB.OWNER = ");
          sb.Append(CurrentUser);
        }
        else {
          sb.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", CurrentUser, filter.FormatTablesFilter("TAB.OWNER", "TAB.VIEW_NAME"));
        }

        #endregion Filtration

        if (action != null) {
          action(sb, "TAB.OWNER", "TAB.VIEW_NAME");
        }

        string dataType = this.PrepareTypeConversion(this.NumberMappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        // Uses the variant without geography because this template has no GEOM join for the Detect
        // expression to read.
        string spatialDataType = DbTypeConversion("DATA_TYPE");

        return String.Format(EdmWizard.SchemaQueries.OracleViewColumnsListQuery, sb, dataType + spatialDataType);
      } else if (_storage.ServerType == OracleServerType.Sql92) {
        // Sql92 returns the template with no formatting, so the filter and callback play no part.
        return EdmWizard.SchemaQueries.Sql92ViewColumnsListQuery;
      } else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);
    }

    #region property NumberMappings

    /// <summary>
    /// On first access, merges the connection's mappings, if there are any, with the defaults;
    /// otherwise it uses the defaults alone. The result is cached, so later changes to the
    /// connection's mappings are not seen.
    /// </summary>
    private OracleNumberMappingCollection NumberMappings {
      get {
        if (_numberMappings == null) {
          OracleConnection connection = this.Connection;
          if (connection == null)
            throw new InvalidOperationException("Unassigned connection.");

          OracleNumberMappingCollection defaultNumberMappings = CreateDefaultNumberMappings();
          if (connection.NumberMappings != null && connection.NumberMappings.Count > 0)
            _numberMappings = PrepareNumberMappings(connection.NumberMappings, defaultNumberMappings);
          else
            _numberMappings = defaultNumberMappings;
        }
        return _numberMappings;
      }
    }
    #endregion

    /// <summary>
    /// Returns WHEN branches for a SQL CASE naming the CLR type of a NUMBER column from its
    /// precision and scale. A CASE takes the first matching branch, so the emission order below
    /// sets priority. Both callers pass false for replaceComma2Point.
    /// </summary>
    private string PrepareTypeConversion(OracleNumberMappingCollection numberMappings, string typeColumnName, string precisionColumnName, string scaleColumnName, bool replaceComma2Point) {
      string numberText;
      string nullScalePattern;
      string nullPrecisionPattern;
      // The Oracle form compares the type column with the text 'NUMBER' and tests missing
      // precision or scale with IS NULL. Sql92 without replaceComma2Point compares against numeric
      // constants instead.
      if (_storage.ServerType == OracleServerType.OracleServer || (_storage.ServerType == OracleServerType.Sql92 && replaceComma2Point)) {
        numberText = "'NUMBER'";
        nullScalePattern = " IS NULL";
        nullPrecisionPattern = " IS NULL";
      }
      else if (_storage.ServerType == OracleServerType.Sql92 && !replaceComma2Point) {
        numberText = "25";
        nullScalePattern = SqlSyntax.Instance.Equals + "128";
        nullPrecisionPattern = SqlSyntax.Instance.Equals + "39";
      }
      else
        throw OracleExceptionHelper.GetNotSupportedException(_storage.ServerType);

      var sb = new StringBuilder(1024);

      // Only the first Boolean mapping covering exactly precision 1 is used; every other Boolean
      // mapping is left out of both loops.
      var booleanMapping = numberMappings.Where(item => item.ValueType == typeof(Boolean) && item.FromPrecision == 1 && item.ToPrecision == 1).FirstOrDefault();
      // A Float mapping that reaches precision 38 also gets a branch for NUMBER with no precision
      // and no scale, emitted after all ranged branches.
      var fullPrecisionFloatMapping = numberMappings.Where(item => item.NumberType == OracleNumberType.Float && item.ToPrecision == 38).FirstOrDefault();

      if (booleanMapping != null)
        sb.AppendLine(this.GetSpecialCase(booleanMapping, typeColumnName, precisionColumnName, scaleColumnName, numberText));
      // Special branches for every non-Boolean mapping come before all generic branches, so a
      // column matching both takes the special one.
      foreach (var mapping in numberMappings) {
        if (mapping.ValueType != typeof(Boolean))
          sb.AppendLine(this.GetSpecialCase(mapping, typeColumnName, precisionColumnName, scaleColumnName, numberText));
      }
      foreach (var mapping in numberMappings) {
        if (mapping.ValueType != typeof(Boolean))
          sb.AppendLine(this.GetGenericCase(mapping, typeColumnName, precisionColumnName, scaleColumnName, numberText));
      }
      if (fullPrecisionFloatMapping != null) {
        sb.Append("  WHEN ");
        sb.Append(typeColumnName);
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(numberText);
        sb.Append(" AND ");
        sb.Append(precisionColumnName);
        sb.Append(nullPrecisionPattern);
        sb.Append(" AND ");
        sb.Append(scaleColumnName);
        sb.Append(nullScalePattern);
        sb.Append(" THEN '");
        sb.Append(this.GetTypeName(fullPrecisionFloatMapping.ValueType));
        sb.AppendLine("'");
      }
      // Catch-all: any NUMBER not matched earlier maps to decimal.
      sb.Append("  WHEN ");
      sb.Append(typeColumnName);
      sb.Append(SqlSyntax.Instance.Equals);
      sb.Append(numberText);
      sb.AppendLine(" THEN 'decimal'");

      return sb.ToString();
    }

    /// <summary>
    /// Defaults: Integer precision 1 to bool, 2–9 to int, 10–18 to long, and Float 1–15 to double.
    /// Other precisions fall to the decimal branch.
    /// </summary>
    private OracleNumberMappingCollection CreateDefaultNumberMappings() {
      var mappings = new OracleNumberMappingCollection();
      mappings.Add(OracleNumberType.Integer, 1, typeof(Boolean));
      mappings.Add(OracleNumberType.Integer, 2, 9, typeof(Int32));
      mappings.Add(OracleNumberType.Integer, 10, 18, typeof(Int64));
      mappings.Add(OracleNumberType.Float, 1, 15, typeof(Double));
      return mappings;
    }

    /// <summary>
    /// Puts custom mappings ahead of the defaults, then flattens both into non-overlapping ranges
    /// per number type. For each precision the earliest covering mapping wins, so custom mappings
    /// override defaults. If no custom mapping passes the filter, the defaults are returned
    /// unflattened.
    /// </summary>
    private OracleNumberMappingCollection PrepareNumberMappings(OracleNumberMappingCollection otherMappings, OracleNumberMappingCollection defaultNumberMappings) {
      var mappings = new OracleNumberMappingCollection();
      bool useCustomMappings = (otherMappings != null) && (otherMappings.Count > 0);
      if (useCustomMappings) {
        // Keeps only Integer or Float mappings whose value type GetTypeName can name; all others
        // are dropped without error.
        var storageCustoms = otherMappings.Where(item =>
          ((item.NumberType == OracleNumberType.Integer) || (item.NumberType == OracleNumberType.Float)) &&
          (item.ValueType != null) && (
          (item.ValueType == typeof(Boolean)) ||
          (item.ValueType == typeof(SByte)) ||
          (item.ValueType == typeof(Byte)) ||
          (item.ValueType == typeof(Int16)) ||
          (item.ValueType == typeof(Int32)) ||
          (item.ValueType == typeof(Int64)) ||
          (item.ValueType == typeof(Single)) ||
          (item.ValueType == typeof(Double)) ||
          (item.ValueType == typeof(Decimal)))).ToList();
        if (storageCustoms.Count == 0) // Don't use custom mapping
          useCustomMappings = false;
        else
          mappings.AddRange(storageCustoms);
      }
      mappings.AddRange(defaultNumberMappings);
      if (useCustomMappings == false)
        return mappings;

      // One slot per precision 0 to 38 for each number type, all null at the start.
      var resultIntValues = new List<Type>(new Type[39]);
      var resultFloatValues = new List<Type>(new Type[39]);
      foreach (var mapping in mappings) {
        var toAdd = ((mapping.NumberType == OracleNumberType.Integer) ? resultIntValues : resultFloatValues);
        // Ranges are clamped at 38, and a slot already set keeps its type. Example: custom Integer
        // 1–4 to Int16, then defaults, fills slots 1–4 Int16, 5–9 Int32 and 10–18 Int64, so
        // precision 1 no longer maps to bool.
        for (int i = Math.Min(mapping.ToPrecision, 38), from = mapping.FromPrecision; i >= from; --i) {
          if (toAdd[i] == null)
            toAdd[i] = mapping.ValueType;
        }
      }
      // The collection is rebuilt from the slots: Integer runs first, then Float runs.
      mappings.Clear();
      mappings.AddRange(GetMapping(OracleNumberType.Integer, resultIntValues));
      mappings.AddRange(GetMapping(OracleNumberType.Float, resultFloatValues));
      return mappings;
    }

    /// <summary>
    /// Collapses each run of equal non-null slots into one mapping and skips null slots. For the
    /// slots in the example above, the change at 5 emits 1–4 Int16, the change at 10 emits 5–9
    /// Int32, and the null at 19 emits 10–18 Int64.
    /// </summary>
    private List<OracleNumberMapping> GetMapping(OracleNumberType numberType, List<Type> types) {
      var mappings = new List<OracleNumberMapping>(16);
      Type lastUsed = null;
      int lastFrom = -1;
      for (int precision = 0; precision < types.Count; precision++) {
        Type currentType = types[precision];
        // A run ends when the type changes, and is emitted from lastFrom to the previous
        // precision.
        if ((lastUsed != null) && (lastUsed != currentType)) {
          var mapping = new OracleNumberMapping();
          mapping.NumberType = numberType;
          mapping.FromPrecision = lastFrom;
          mapping.ToPrecision = precision - 1;
          mapping.ValueType = lastUsed;
          mappings.Add(mapping);
        }
        else if ((precision == types.Count - 1) && (currentType != null)) {
          var startsNewRun = lastUsed == null;
          var mapping = new OracleNumberMapping();
          mapping.NumberType = numberType;
          mapping.FromPrecision = startsNewRun ? precision : lastFrom;
          mapping.ToPrecision = precision;
          mapping.ValueType = startsNewRun ? currentType : lastUsed;
          mappings.Add(mapping);
        }
        // Start a new run on any change; null slots also reset lastUsed, so no run spans a gap.
        if ((lastUsed != currentType) || (currentType == null)) {
          lastFrom = precision;
          lastUsed = currentType;
        }
      }
      return mappings;
    }

    private string GetSpecialCase(OracleNumberMapping mapping, string typeColumnName, string precisionColumnName, string scaleColumnName, string numberText) {
      return this.GetCase(mapping, typeColumnName, precisionColumnName, scaleColumnName, numberText, true);
    }

    private string GetGenericCase(OracleNumberMapping mapping, string typeColumnName, string precisionColumnName, string scaleColumnName, string numberText) {
      return this.GetCase(mapping, typeColumnName, precisionColumnName, scaleColumnName, numberText, false);
    }

    /// <summary>
    /// Builds one WHEN branch. The special and generic forms of a mapping emit different
    /// precision/scale comparisons; both end with the range test on the mapping's precision and the
    /// quoted type name.
    /// </summary>
    private string GetCase(OracleNumberMapping mapping, string typeColumnName, string precisionColumnName, string scaleColumnName, string numberText, bool isSpecialCase) {
      var sb = new StringBuilder(256);

      sb.Append("  WHEN ");
      sb.Append(typeColumnName);
      sb.Append(SqlSyntax.Instance.Equals);
      sb.Append(numberText);
      sb.Append(" AND ");

      if (mapping.NumberType == OracleNumberType.Integer) {
        if (isSpecialCase) {
          sb.Append(scaleColumnName);
          sb.Append(SqlSyntax.Instance.Equals);
          sb.Append("0 AND ");
          sb.Append(precisionColumnName);
        }
        else {
          sb.Append("ABS(");
          sb.Append(scaleColumnName);
          sb.Append(")");
          sb.Append(SqlSyntax.Instance.LessEq);
          sb.Append(scaleColumnName);
          sb.Append(" AND ");
          sb.Append(precisionColumnName);
          sb.Append(SqlSyntax.Instance.NotEq);
          sb.Append("ABS(");
          sb.Append(scaleColumnName);
          sb.Append(')');
        }
      }
      else if (mapping.NumberType == OracleNumberType.Float) {
        sb.Append("ABS(");
        sb.Append(scaleColumnName);
        sb.Append(")");
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(scaleColumnName);
        sb.Append(" AND ");
        sb.Append(precisionColumnName);
        sb.Append(SqlSyntax.Instance.Less);
        sb.Append(scaleColumnName);
        if (isSpecialCase) {
          sb.Append(" BETWEEN 0 AND 333 AND ");
          sb.Append(precisionColumnName);
        }
        else {
          sb.Append(" NOT BETWEEN 0 AND 333 AND ");
          sb.Append(scaleColumnName);
        }
      }
      else
        throw new InvalidOperationException();

      // Equal bounds give an equality against the single value, e.g. 1. Otherwise a 2–9 mapping
      // gives BETWEEN 2 AND 9.
      if (mapping.ToPrecision == mapping.FromPrecision) {
        sb.Append(SqlSyntax.Instance.Equals);
        sb.Append(mapping.ToPrecision.ToString());
      }
      else {
        sb.Append(" BETWEEN ");
        sb.Append(mapping.FromPrecision.ToString());
        sb.Append(" AND ");
        sb.Append(mapping.ToPrecision.ToString());
      }
      sb.Append(" THEN '");
      sb.Append(this.GetTypeName(mapping.ValueType));
      sb.Append('\'');

      return sb.ToString();
    }

    /// <summary>
    /// Returns the type names placed in the CASE output. Any other type throws;
    /// PrepareNumberMappings filters custom mappings to this set.
    /// </summary>
    private string GetTypeName(Type type) {
      if (type == typeof(Int32))
        return "int";
      if (type == typeof(Int64))
        return "int64";
      if (type == typeof(Int16))
        return "int16";
      if (type == typeof(Byte))
        return "byte";
      if (type == typeof(SByte))
        return "sbyte";
      if (type == typeof(Double))
        return "double";
      if (type == typeof(Single))
        return "single";
      if (type == typeof(Decimal))
        return "decimal";
      if (type == typeof(Boolean))
        return "bool";
      throw new InvalidOperationException();
    }

    private string DbTypeConversion(string typeColumnName) {
      return this.DbTypeConversion(typeColumnName, false);
    }

    private string DbTypeConversionWithGeography(string typeColumnName) {
      return this.DbTypeConversion(typeColumnName, true);
    }

    /// <summary>
    /// Returns one WHEN line for SDO_GEOMETRY columns, ending with a line break, to follow the
    /// number branches in the same CASE. In Detect mode with geography, NVL2 gives sdo_geometry
    /// when no metadata row joined or its SRID is null, and sdo_geography when a SRID is recorded.
    /// </summary>
    private string DbTypeConversion(string typeColumnName, bool withGeography) {
      var sb = new StringBuilder(220);
      sb.Append("WHEN ");
      sb.Append(typeColumnName);

      switch (_spatialMode) {
        case SpatialDataMode.Geometry:
          sb.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          break;
        case SpatialDataMode.Geography:
          sb.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geography'");
          break;
        case SpatialDataMode.Detect:
          if (withGeography)
            sb.Append(" = 'SDO_GEOMETRY' THEN NVL2(GEOM.TABLE_NAME, NVL2(GEOM.SRID, 'sdo_geography', 'sdo_geometry'), 'sdo_geometry')");
          else
            sb.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          break;
        default:
          throw new InvalidOperationException();
      }

      sb.AppendLine();
      return sb.ToString();
    }

    #region property CurrentUser

    /// <summary>
    /// SQL expression for the session user, embedded unquoted in filters. SecurityCheck selects the
    /// SYS_CONTEXT form; otherwise the USER pseudo-column is used.
    /// </summary>
    private string CurrentUser {
      get {
        if (_storage.SecurityCheck)
          return "SYS_CONTEXT ('USERENV', 'SESSION_USER')";
        else
          return "USER";
      }
    }
    #endregion
  }
}
