/*
 * Enables and disables API events in a company's WMS Oracle database through the
 * ai_api_events_config table. Both methods check their input, decrypt the company's connection
 * string and, when the AiOnFenletoCloud setting reads "true", rewrite it through
 * ConnectionStringServices. Failures go to the notifier instead of being thrown, and the caller
 * gets null or false. Add first counts rows for the upper-cased name and only inserts when none
 * exist. Delete removes rows by that same upper-cased name, so Add and Delete match the same
 * entries whatever case the caller uses.
 */
using Dapper;
using Devart.Data.Oracle;
using Domain.Classes;
using Domain.Interfaces;
using Domain.Notify;
using Domain.Services;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Text;

namespace Infra.Repositories;

public class ApiEventWmsRepository : IApiEventWmsRepository
{
    protected IConfiguration _configuration;
    private readonly ConnectionStringServices _connectionStringServices;
    protected INotifier _notifier;
    public ApiEventWmsRepository(IConfiguration config, INotifier notifier, ConnectionStringServices connectionStringServices)
    {
        _configuration = config;
        _notifier = notifier;
        _connectionStringServices = connectionStringServices;
    }

    public async Task<ApiEventWms?> Add(ApiEventWms api, Company company)
    {
        if (api == null)
        {
            _notifier.Handle(new Notification("Configuração da API deve ser informada"));
            return null;
        }

        if (company == null)
        {
            _notifier.Handle(new Notification("Empresa não informada"));
            return null;
        }

        var connectionString = company.GetConnectionStringDecrypt();

        var onAiOnFenletoCloudFlag = _configuration["Configuration:AiOnFenletoCloud"];

        // A missing or empty setting counts as "false"; only "true" in any letter case switches on
        // the rewrite.
        if ((string.IsNullOrEmpty(onAiOnFenletoCloudFlag) ? "false" : _configuration["Configuration:AiOnFenletoCloud"]).ToUpper() == "TRUE")
        {
            connectionString = _connectionStringServices.GetConnectionString(connectionString, false);
        }

        // Checked after the optional rewrite, so an empty result from either the decrypt or the
        // rewrite stops here before any connection is opened.
        if (string.IsNullOrEmpty(connectionString))
        {
            _notifier.Handle(new Notification("String de conexão com o WMS não foi informada no cadastro da empresa"));
            return null;
        }

        using OracleConnection cnn = new OracleConnection(connectionString);

        try
        {
            // Names are stored upper-cased, so the lookup upper-cases its parameter to match them.
            var sql = new StringBuilder("select count(*) from ai_api_events_config where api_name=:ApiName ");

            cnn.Open();
            var cmd = cnn.CreateCommand();
            cmd.CommandText = sql.ToString();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.Parameters.Add(new OracleParameter("ApiName", api.ApiName.ToUpper()));
            var dt = new DataTable();
            var da = new OracleDataAdapter(cmd);
            da.Fill(dt);
            // Closing here is safe because Dapper's ExecuteAsync opens a closed connection for the
            // insert and closes it again afterwards.
            cnn.Close();

            // The count sits in the first column of the only row. Any value above zero means the
            // event is already registered, and the input comes back unchanged, with no URL set and
            // no insert.
            if (int.Parse(dt?.Rows[0][0].ToString()) > 0)
            {
                return api;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            _notifier.Handle(new Notification($"Erro ao tentar validar se o evento já está ativado no WMS: {ex.Message}"));
            return null;
        }

        var sqlInsert = new StringBuilder();
        sqlInsert.Append(" insert into ai_api_events_config ");
        sqlInsert.Append(" (api_name,api_url,company_id,token,create_user,create_date) ");
        sqlInsert.Append(" values (:ApiName,:ApiUrl,:CompanyId,:Token,:CreateUser,:CreateDate) ");


        // The event URL is the configured base with the API name appended directly. For example,
        // the base "base/" with "Orders" gives "base/Orders", so the base must carry its own
        // separator.
        string? apiUrl = _configuration["ApiEvent:Url"];

        if(string.IsNullOrEmpty(apiUrl))
        {
            _notifier.Handle(new Notification("Url da API de evento não informada"));
            return null;
        }
        else
            apiUrl = apiUrl + api.ApiName;

        try
        {

            // The returned object keeps the URL in its original case, while the row stores it
            // lower-cased.
            api.ApiUrl = apiUrl;

            var objInsert = new
            {
                ApiName = api.ApiName.ToUpper(),
                ApiUrl = api.ApiUrl.ToLower(),
                CompanyId = api.CompanyId,
                Token = api.Token,
                CreateUser = api.CreateUser,
                CreateDate = DateTime.Now
            };

            var total = await cnn.ExecuteAsync(sqlInsert.ToString(), objInsert, commandType: CommandType.Text);

            // If the insert affects no row, it is reported as a failure even though no exception
            // was raised.
            if (total == 0)
            {
                _notifier.Handle(new Notification($"Não foi possível ativar o evento no WMS. Por favor, fale com o administrador do sistema"));
                return null;
            }

            return api;
        }
        catch (Exception ex)
        {
            _notifier.Handle(new Notification($"Não foi possível ativar o evento no WMS: {ex.Message}"));
            return null;
        }
    }

    public async Task<bool> Delete(Company company, string apiName)
    {
        if (string.IsNullOrEmpty(apiName))
        {
            _notifier.Handle(new Notification("Configuração da API deve ser informada"));
            return false;
        }

        if (company == null)
        {
            _notifier.Handle(new Notification("Empresa não informada"));
            return false;
        }


        var connectionString = company.GetConnectionStringDecrypt();

        var onAiOnFenletoCloudFlag = _configuration["Configuration:AiOnFenletoCloud"];

        if ((string.IsNullOrEmpty(onAiOnFenletoCloudFlag) ? "false" : _configuration["Configuration:AiOnFenletoCloud"]).ToUpper() == "TRUE")
        {
            connectionString = _connectionStringServices.GetConnectionString(connectionString, false);
        }

        if (string.IsNullOrEmpty(connectionString))
        {
            _notifier.Handle(new Notification("String de conexão com o WMS não foi informada no cadastro da empresa"));
            return false;
        }

        using OracleConnection cnn = new OracleConnection(connectionString);

        var sqlDelete = new StringBuilder();
        sqlDelete.Append(" delete from ai_api_events_config ");
        sqlDelete.Append(" where api_name=:ApiName");

        try
        {
            var objDelete = new
            {
                ApiName = apiName.ToUpper()
            };

            // This removes every row with the name. When there is no matching row, the method
            // reports a failure and returns false rather than treating the delete as already done.
            var total = await cnn.ExecuteAsync(sqlDelete.ToString(), objDelete, commandType: CommandType.Text);

            if (total == 0)
            {
                _notifier.Handle(new Notification($"Não foi possível desativar o evento no WMS. Por favor, fale com o administrador do sistema"));
                return false;
            }
        }
        catch (Exception ex)
        {
            _notifier.Handle(new Notification($"Não foi possível desativar o evento no WMS: {ex.Message}"));
            return false;
        }

        return true;
    }
}
