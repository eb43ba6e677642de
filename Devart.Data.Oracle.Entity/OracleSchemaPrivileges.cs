/*
 * Reads the current user's system privileges and object grants from the database, then serves them
 * as flags, object lists and prebuilt SQL filter fragments for the metadata query builder. The
 * constructor runs two catalog queries chosen by server type. It records SELECT ANY TABLE and
 * EXECUTE ANY PROCEDURE as flags, and collects individual grants only for the kinds an ANY
 * privilege does not already cover. Each list becomes a format string with {0} for the owner
 * expression and {1} for the name expression, which the Format methods fill in. Loaded instances
 * can be cached per connection string in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity {
  /// <summary>
  /// This class helps to build schema related queries.
  /// </summary>
  internal class OracleSchemaPrivileges {
    private PrivilegeFlags _userPrivileges;
    private List<SelectTable> _selectableTables;
    private List<SelectTable> _selectableViews;
    private List<SelectTable> _executableStoredProcedures;
    private string _selectableTablesQuery;
    private string _selectableViewsQuery;
    private string _executableStoredProceduresQuery;

    /// <summary>
    /// Used only by Instance; it leaves every list and filter string null and sets no privileges.
    /// </summary>
    private OracleSchemaPrivileges() {
    }

    private OracleSchemaPrivileges(OracleConnection connection, OracleStorage storage) {
      ArgumentGuard.IsNotNull(connection, "connection");
      ArgumentGuard.IsNotNull(storage, "storage");

      // Opens the connection and does not close it in this class.
      connection.Open();
      this._userPrivileges = PrivilegeFlags.None;

      using (OracleCommand cmdRole = connection.CreateCommand()) {
        if (storage.ServerType == OracleServerType.OracleServer) {
          cmdRole.CommandText = EdmWizard.SchemaQueries.OracleUserPrivilegesQuery;
        }
        else if (storage.ServerType == OracleServerType.Sql92) {
          cmdRole.CommandText = EdmWizard.SchemaQueries.Sql92UserPrivilegesQuery;
        }
        else
          throw OracleExceptionHelper.GetNotSupportedException(storage.ServerType);

        using (OracleDataReader roleReader = cmdRole.ExecuteReader()) {
          while (roleReader.Read()) {
            if (!roleReader.IsDBNull(0)) {
              string role = roleReader.GetString(0);
              // Role names are compared exactly; any other row is ignored.
              if (role == "SELECT ANY TABLE") {
                this._userPrivileges |= PrivilegeFlags.SelectAnyTable;
              } else if (role == "EXECUTE ANY PROCEDURE") {
                this._userPrivileges |= PrivilegeFlags.ExecuteAnyProcedure;
              }
            }
          }
        }
      }

      this._selectableTables = new List<SelectTable>();
      this._selectableViews = new List<SelectTable>();
      this._executableStoredProcedures = new List<SelectTable>();
      using (OracleCommand cmd = connection.CreateCommand()) {
        if (storage.ServerType == OracleServerType.OracleServer) {
          cmd.CommandText = EdmWizard.SchemaQueries.OracleUserAccessPrivilegesQuery;
        }
        else if (storage.ServerType == OracleServerType.Sql92) {
          cmd.CommandText = EdmWizard.SchemaQueries.Sql92UserAccessPrivilegesQuery;
        }
        else
          throw OracleExceptionHelper.GetNotSupportedException(storage.ServerType);

        // The grants query runs only if at least one ANY privilege is missing.
        if (((_userPrivileges & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable) ||
            ((_userPrivileges & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure)) {
          using (OracleDataReader grantedReader = cmd.ExecuteReader()) {
            int grantedOrdinal  = grantedReader.GetOrdinal("PRIVILEGE");
            int ownerOrdinal     = grantedReader.GetOrdinal("OWNER");
            int tableNameOrdinal  = grantedReader.GetOrdinal("TABLE_NAME");
            int isViewOrdinal  = grantedReader.GetOrdinal("IS_VIEW");
            while (grantedReader.Read()) {
              string permition = grantedReader.GetString(grantedOrdinal);
              string schema = grantedReader.GetString(ownerOrdinal);
              string tableName = grantedReader.GetString(tableNameOrdinal);
              bool isView = grantedReader.GetBoolean(isViewOrdinal);
              SelectTable table = new SelectTable(schema, tableName, String.Empty);
              // SELECT grants are skipped once SELECT ANY TABLE is held, and EXECUTE grants once
              // EXECUTE ANY PROCEDURE is held. Each kept grant sets its flag, so
              // HasPlainTableSelect, HasViewSelect and HasExecuteGrant are true only when their
              // list is non-empty.
              if (((_userPrivileges & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable) &&
                  (permition == "SELECT")) {
                if (isView) {
                  this._userPrivileges |= PrivilegeFlags.ViewSelect;
                  this._selectableViews.Add(table);
                } else {
                  this._userPrivileges |= PrivilegeFlags.PlainTableSelect;
                  this._selectableTables.Add(table);
                }
              } else if (((_userPrivileges & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure) &&
                  (permition == "EXECUTE")) {
                this._userPrivileges |= PrivilegeFlags.ExecuteGrant;
                this._executableStoredProcedures.Add(table);
              }
            }
          }
        }
      }

      // The filters are built once here; an empty list gives an empty string.
      this._selectableTablesQuery = GetAndQueryPart(this._selectableTables);
      this._selectableViewsQuery = GetAndQueryPart(this._selectableViews);
      this._executableStoredProceduresQuery = GetAndQueryPart(this._executableStoredProcedures);
    }

    /// <summary>
    /// Loads user privileges for specified connection and storage.
    /// </summary>
    /// <param name="connection">A connection to use.</param>
    /// <param name="storage">A storage to use.</param>
    /// <returns></returns>
    public static OracleSchemaPrivileges Create(OracleConnection connection, OracleStorage storage) {
      return new OracleSchemaPrivileges(connection, storage);
    }

    #region properties
    public List<SelectTable> PlainTables {
      get { return this._selectableTables; }
    }
    public List<SelectTable> ViewTables {
      get { return this._selectableViews; }
    }
    public List<SelectTable> ProcedureTables {
      get { return this._executableStoredProcedures; }
    }
    #endregion

    #region public methods
    public string FormatTablesFilter(string tableSchema, string tableName) {
      return String.Format(this._selectableTablesQuery, tableSchema, tableName);
    }

    public string FormatViewsFilter(string tableSchema, string tableName) {
      return String.Format(this._selectableViewsQuery, tableSchema, tableName);
    }

    public string FormatProcedureFilter(string tableSchema, string tableName) {
      return String.Format(this._executableStoredProceduresQuery, tableSchema, tableName);
    }

    public PrivilegeFlags Privileges {
      get { return this._userPrivileges; }
    }

    public bool HasSelectAnyTable {
      get {
        return (this._userPrivileges & PrivilegeFlags.SelectAnyTable) == PrivilegeFlags.SelectAnyTable;
      }
    }

    public bool HasExecuteAnyProcedure {
      get {
        return (this._userPrivileges & PrivilegeFlags.ExecuteAnyProcedure) == PrivilegeFlags.ExecuteAnyProcedure;
      }
    }

    public bool HasPlainTableSelect {
      get {
        return (this._userPrivileges & PrivilegeFlags.PlainTableSelect) == PrivilegeFlags.PlainTableSelect;
      }
    }

    public bool HasViewSelect {
      get {
        return (this._userPrivileges & PrivilegeFlags.ViewSelect) == PrivilegeFlags.ViewSelect;
      }
    }

    public bool HasExecuteGrant {
      get {
        return (this._userPrivileges & PrivilegeFlags.ExecuteGrant) == PrivilegeFlags.ExecuteGrant;
      }
    }

    #endregion
    #region private methods

    /// <summary>
    /// Groups names by schema in sorted order and splits each schema's names into chunks of up to
    /// 900, which keeps each IN list below Oracle's limit of 1000. Each chunk becomes one
    /// parenthesized group, ORed with the rest. Example: HR with EMP and DEPT gives one group
    /// comparing {0} to 'HR' and {1} IN the quoted 'EMP' and 'DEPT'.
    /// </summary>
    private static string GetAndQueryPart(List<SelectTable> tables) {
      SortedDictionary<string, List<List<string>>> groupSelectTables = new SortedDictionary<string, List<List<string>>>();
      foreach (SelectTable table in tables) {
        if (!groupSelectTables.ContainsKey(table.Schema)) {
          groupSelectTables.Add(table.Schema, new List<List<string>>());
          groupSelectTables[table.Schema].Add(new List<string>());
        }
        int index = groupSelectTables[table.Schema].Count - 1;
        if (groupSelectTables[table.Schema][index].Count >= 900) {
          groupSelectTables[table.Schema].Add(new List<string>());
          index++;
        }
        groupSelectTables[table.Schema][index].Add(table.Name);
      }
      var sb = new StringBuilder();
      foreach (string schema in groupSelectTables.Keys) {
        foreach (List<string> tableGroup in groupSelectTables[schema]) {
          if (sb.Length > 0) {
            sb.AppendLine(" OR ");
          }
          var sbNames = new StringBuilder();
          foreach (string tableName in tableGroup) {
            if (sbNames.Length > 0) {
              sbNames.Append(SqlSyntax.Instance.ValuesDelimiter);
            }
            sbNames.AppendFormat("'{0}'", EscapeLiteral(tableName));
          }
          // {0} and {1} pass through as placeholders for the later String.Format in the Format
          // methods.
          sb.AppendFormat("({0} = '{1}' AND {2} IN ({3}))", "{0}", EscapeLiteral(schema), "{1}", sbNames.ToString());
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Doubles single quotes for SQL literals, and doubles braces so the later String.Format turns
    /// them back into single braces instead of reading them as placeholders.
    /// </summary>
    private static string EscapeLiteral(string value) {
      if (value == null)
        return value;
      return value.Replace("'", "''").Replace("{", "{{").Replace("}", "}}");
    }
    #endregion
    #region static methods
    /// <summary>
    /// Returns the instance cached for this connection string, or loads and caches one on first
    /// use. Cached privileges stay until ClearCache.
    /// </summary>
    public OracleSchemaPrivileges GetOrCreate(OracleConnection connection, OracleStorage storage) {
      if (loaders.ContainsKey(connection.ConnectionString)) {
        return loaders[connection.ConnectionString];
      }
      var loader = OracleSchemaPrivileges.Create(connection, storage);
      loaders.Add(connection.ConnectionString, loader);
      return loader;
    }

    public static void ClearCache() {
      loaders.Clear();
    }

    /// <summary>
    /// Lazily creates one empty instance through the parameterless constructor.
    /// </summary>
    public static OracleSchemaPrivileges Instance {
      get {
        if (rootLoader == null) {
          rootLoader = new OracleSchemaPrivileges();
        }
        return rootLoader;
      }
    }

    /// <summary>
    /// Cache keyed by connection string, shared by all instances.
    /// </summary>
    private static Dictionary<string, OracleSchemaPrivileges> loaders = new Dictionary<string, OracleSchemaPrivileges>();

    #endregion
    #region var

    private static OracleSchemaPrivileges rootLoader;

    #endregion
  }
}
