// Stand-in for the schema query templates of Devart's entity tools (Devart.Common.Entity, not
// served). Oracle templates read the data dictionary; SQL-92 templates read a catalog with the
// column names the builder writes for that server type (TBLOWNER, TBLNAME, COLTYPE, SYS9, SYS10;
// OWNER, NAME for views), under table names of this stand-in's choosing. Builders fill {0} with
// the WHERE condition; the columns templates also take {1} CASE branches, {2} joins, {3} and {4}
// identity and computed flags.
namespace Devart.Common.Entity
{
    public static class EdmWizard
    {
        public static class SchemaQueries
        {
            // Column 0: a system privilege name held by the session.
            public const string OracleUserPrivilegesQuery = "SELECT PRIVILEGE FROM SESSION_PRIVS";

            public const string Sql92UserPrivilegesQuery =
@"SELECT RTRIM(PRIVILEGE) AS PRIVILEGE
  FROM SYSTEM.USER_PRIVILEGES
 WHERE RTRIM(GRANTEE) = USER";

            // Object grants received directly or through a role, one row per privilege and object.
            public const string OracleUserAccessPrivilegesQuery =
@"SELECT P.PRIVILEGE, P.OWNER, P.TABLE_NAME,
       CASE WHEN V.VIEW_NAME IS NULL THEN 0 ELSE 1 END AS IS_VIEW
  FROM (SELECT PRIVILEGE, OWNER, TABLE_NAME FROM USER_TAB_PRIVS_RECD
        UNION
        SELECT PRIVILEGE, OWNER, TABLE_NAME FROM ROLE_TAB_PRIVS) P
  LEFT OUTER JOIN ALL_VIEWS V
    ON (V.OWNER = P.OWNER
       AND V.VIEW_NAME = P.TABLE_NAME)";

            public const string Sql92UserAccessPrivilegesQuery =
@"SELECT RTRIM(P.PRIVILEGE) AS PRIVILEGE, RTRIM(P.TBLOWNER) AS OWNER, RTRIM(P.TBLNAME) AS TABLE_NAME,
       CASE WHEN V.NAME IS NULL THEN 0 ELSE 1 END AS IS_VIEW
  FROM SYSTEM.TABLE_PRIVILEGES P
  LEFT OUTER JOIN SYSTEM.VIEWS V
    ON (V.OWNER = P.TBLOWNER
       AND V.NAME = P.TBLNAME)
 WHERE RTRIM(P.GRANTEE) = USER";

            public const string OracleTablesListQuery =
@"SELECT OWNER, TABLE_NAME
  FROM ALL_TABLES
 WHERE {0}
 ORDER BY OWNER, TABLE_NAME";

            public const string Sql92TablesListQuery =
@"SELECT RTRIM(TBLOWNER) AS OWNER, RTRIM(TBLNAME) AS TABLE_NAME
  FROM SYSTEM.TABLES
 WHERE {0}
 ORDER BY 1, 2";

            public const string OracleViewsListQuery =
@"SELECT OWNER, VIEW_NAME
  FROM ALL_VIEWS
 WHERE {0}
 ORDER BY OWNER, VIEW_NAME";

            public const string Sql92ViewsListQuery =
@"SELECT RTRIM(OWNER) AS OWNER, RTRIM(NAME) AS VIEW_NAME
  FROM SYSTEM.VIEWS
 WHERE {0}
 ORDER BY 1, 2";

            public const string OracleColumnsListQuery =
@"SELECT TAB.OWNER,
       TAB.TABLE_NAME,
       COLS.COLUMN_NAME,
       CASE
{1}  ELSE LOWER(COLS.DATA_TYPE)
       END AS TYPE_NAME,
       COLS.DATA_LENGTH,
       COLS.DATA_PRECISION,
       COLS.DATA_SCALE,
       DECODE(COLS.NULLABLE, 'Y', 1, 0) AS NULLABLE,
       {3} AS IS_IDENTITY,
       {4} AS IS_COMPUTED
  FROM ALL_TABLES TAB
  JOIN ALL_TAB_COLUMNS COLS
    ON (TAB.OWNER = COLS.OWNER
       AND TAB.TABLE_NAME = COLS.TABLE_NAME){2}
 WHERE {0}
 ORDER BY TAB.OWNER, TAB.TABLE_NAME, COLS.COLUMN_ID";

            public const string Sql92ColumnsListQuery =
@"SELECT RTRIM(TAB.TBLOWNER) AS OWNER,
       RTRIM(TAB.TBLNAME) AS TABLE_NAME,
       RTRIM(COLS.COLNAME) AS COLUMN_NAME,
       CASE
{1}  ELSE CAST(COLS.COLTYPE AS VARCHAR(10))
       END AS TYPE_NAME,
       COLS.SYS9 AS DATA_PRECISION,
       COLS.SYS10 AS DATA_SCALE,
       {3} AS IS_IDENTITY,
       {4} AS IS_COMPUTED
  FROM SYSTEM.TABLES TAB
  JOIN SYSTEM.COLUMNS COLS
    ON (TAB.TBLOWNER = COLS.TBLOWNER
       AND TAB.TBLNAME = COLS.TBLNAME){2}
 WHERE {0}
 ORDER BY 1, 2";

            public const string OracleViewColumnsListQuery =
@"SELECT TAB.OWNER,
       TAB.VIEW_NAME,
       COLS.COLUMN_NAME,
       CASE
{1}  ELSE LOWER(COLS.DATA_TYPE)
       END AS TYPE_NAME,
       COLS.DATA_LENGTH,
       COLS.DATA_PRECISION,
       COLS.DATA_SCALE,
       DECODE(COLS.NULLABLE, 'Y', 1, 0) AS NULLABLE
  FROM ALL_VIEWS TAB
  JOIN ALL_TAB_COLUMNS COLS
    ON (TAB.OWNER = COLS.OWNER
       AND TAB.VIEW_NAME = COLS.TABLE_NAME)
 WHERE {0}
 ORDER BY TAB.OWNER, TAB.VIEW_NAME, COLS.COLUMN_ID";

            // Used as is, with no placeholders: like the views list, which the builder always
            // limits with 1 = 0 on SQL-92, it yields no rows.
            public const string Sql92ViewColumnsListQuery =
@"SELECT RTRIM(V.OWNER) AS OWNER,
       RTRIM(V.NAME) AS VIEW_NAME,
       RTRIM(COLS.COLNAME) AS COLUMN_NAME,
       CAST(COLS.COLTYPE AS VARCHAR(10)) AS TYPE_NAME,
       COLS.SYS9 AS DATA_PRECISION,
       COLS.SYS10 AS DATA_SCALE
  FROM SYSTEM.VIEWS V
  JOIN SYSTEM.COLUMNS COLS
    ON (V.OWNER = COLS.TBLOWNER
       AND V.NAME = COLS.TBLNAME)
 WHERE 1 = 0";
        }
    }
}
