/*
 * Passes requests to a remote service at a caller-given URL: each method hands its view model to
 * ConsumeApiWithoutToken.CallConsumeApi and turns the returned CallConsumeApiResponseDTO into a
 * typed result with Newtonsoft.Json. Each method parses ApiData when IsSuccess is true. Otherwise
 * it takes ApiData as the error text, or ReturnMessage when ApiData is null or empty. The
 * test-query method reports errors as an Error message inside its result, while the other five
 * throw System.Exception. The class keeps no state, so calls need no order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Domain.DTO;
using Domain.Notify;
using Newtonsoft.Json;
using ProviderApiOnPremisse.Rest.DTO;

namespace ProviderApiOnPremisse.Rest
{
    public static class ExternalApiOnPremisseCall
    {
        #region CallAndReturnDataTestQueryAndProcessingCost
        /// <summary>
        /// Service failures never throw here: they come back as one Error message in Messages, so
        /// callers must check Messages.
        /// </summary>
        public static async Task<BuilderResultDTO> CallAndReturnDataTestQueryAndProcessingCost(string url, TestQueryAndProcessingCostViewModel testQueryAndProcessingCostViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();

            // Fallback for QueryResult when the reply has no queryResult key, so the caller gets
            // an empty list; a key present with a null value still yields null.
            dynamic listResult = new List<object>();
            // Lists are created up front so the failure branch can add its message; on success the
            // deserialized reply replaces this whole object, lists included.
            BuilderResultDTO builderResultDTOResponse = new();
            builderResultDTOResponse.Messages = new List<ProviderMessage>();
            builderResultDTOResponse.QueryFields = new List<QueryFieldsDTO>();

            // IsSuccess decides the branch: true means ApiData is a reply to parse, false means it
            // is error text.
            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, testQueryAndProcessingCostViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    // The reply is read twice: typed, to fill the DTO's own fields, and as an
                    // ExpandoObject, so queryResult keeps whatever shape the service sent rather
                    // than a fixed row type.
                    builderResultDTOResponse = JsonConvert.DeserializeObject<BuilderResultDTO>(responseInfo.ApiData);
                    var dynamicData = JsonConvert.DeserializeObject<ExpandoObject>(responseInfo.ApiData);
                    // Key matching uses Equals, which is case-sensitive, so a member named
                    // QueryResult would leave the empty-list fallback in place.
                    var queryResult = dynamicData.Where(x => x.Key.Equals("queryResult")).Select(x => x.Value).ToList();
                    if (queryResult.Count > 0)
                        listResult = queryResult[0];
                    builderResultDTOResponse.QueryResult = listResult;
                    return builderResultDTOResponse;
                }
                catch (Exception ex)
                {
                    // A reply that cannot be read (a "null" body among them) comes back as one
                    // Error message too, on a result with its lists initialised.
                    builderResultDTOResponse = new BuilderResultDTO { QueryFields = new List<QueryFieldsDTO>(), Messages = new List<ProviderMessage>() };
                    builderResultDTOResponse.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, "CallAndReturnDataTestQueryAndProcessingCost: Erro ao deserializar data API OnPremisse. " + ex.Message));
                    return builderResultDTOResponse;
                }
            }
            else
            {
                // The body wins over ReturnMessage as error text: ApiData "Invalid SQL" is used as
                // is, while a null or empty ApiData with ReturnMessage "Timeout" yields "Timeout".
                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                builderResultDTOResponse.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, returnMessage));
                return builderResultDTOResponse;
            }
        }
        #endregion
        #region CallAndReturnDataExecuteQueryDataSet
        /// <summary>
        /// Returns query rows as a DataTable from one of two reply formats, throwing
        /// System.Exception on a failed call or on a reply it cannot read.
        /// </summary>
        public static async Task<DataTable> CallAndReturnDataExecuteQueryDataSet(string url, ExecuteQueryDataSetViewModel executeQueryDataSetViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();

            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, executeQueryDataSetViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    DataTable dtObject = new();
                    // A body whose first character is [ is a JSON array of DataSetValueItem.
                    // Anything else, leading whitespace included, is taken as a JSON string
                    // literal holding Base64 text whose UTF-8 decoding is the JSON of a whole
                    // DataTable.
                    if (responseInfo.ApiData.StartsWith('['))
                    {
                        var lista = JsonConvert.DeserializeObject<List<DataSetValueItem>>(responseInfo.ApiData);

                        // The array becomes a single string column named Value with one row per
                        // item; an empty array gives that column and no rows.
                        dtObject.Columns.Add("Value", typeof(string));

                        foreach (var item in lista)
                        {
                            dtObject.Rows.Add(item.Value);
                        }
                        return dtObject;
                    }
                    else
                    {
                        // convertendo a string em array de bytes
                        byte[] dataByte = Convert.FromBase64String(JsonConvert.DeserializeObject<string>(responseInfo.ApiData));

                        //Converte o array em string
                        dtObject = JsonConvert.DeserializeObject<DataTable>(System.Text.Encoding.UTF8.GetString(dataByte));
                        return dtObject;
                    }
                }
                catch (Exception ex)
                {
                    // Errors from either branch, including a null ApiData on success, end here
                    // with this fixed text, and the caught exception's message is not carried
                    // over.
                    throw new Exception("CallAndReturnDataExecuteQueryDataSet: Erro ao deserializar Datatable API OnPremisse.");
                }
            }
            else
            {
                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                // Same error-text rule as the test-query method, but thrown instead of returned in
                // a result.
                throw new Exception(returnMessage);
            }
        }
        #endregion
        #region CallAndReturnPreviewData
        /// <summary>
        /// Returns the queryResult member of the reply as a sequence of rows, or an empty list when
        /// that member is null.
        /// </summary>
        public static async Task<IEnumerable<object>> CallAndReturnPreviewData(string url, PreviewDataViewModel previewDataViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();
            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, previewDataViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    dynamic? previewData;
                    var dynamicData = JsonConvert.DeserializeObject<ExpandoObject>(responseInfo.ApiData);
                    var queryResult = dynamicData.Where(x => x.Key.Equals("queryResult")).Select(x => x.Value).ToList();
                    // With no queryResult key the list is empty and index 0 throws, so a missing
                    // key ends in the catch below, unlike a null value, which returns an empty
                    // list.
                    previewData = queryResult[0];
                    if (previewData == null) { return new List<object>(); }
                    // The dynamic value is converted to IEnumerable<object> here; a JSON array
                    // arrives as a list and passes, while a value that cannot convert throws
                    // inside the try and is caught.
                    return previewData;
                }
                catch (Exception ex)
                {
                    throw new Exception("CallAndReturnDataExecuteQueryDataSet: Erro ao deserializar Datatable API OnPremisse.");
                }
            }
            else
            {
                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                throw new Exception(returnMessage);
            }
        }
        #endregion
        #region CallAndReturnPresentationSimpleData
        /// <summary>
        /// Deserializes the body straight into chart items; a body of JSON null returns null, not
        /// an empty sequence.
        /// </summary>
        public static async Task<IEnumerable<PresentationChartSingleDataDTO>> CallAndReturnPresentationSimpleData(string url, PresentationSimpleDataViewModel presentationSimpleDataViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();
            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, presentationSimpleDataViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    return JsonConvert.DeserializeObject<IEnumerable<PresentationChartSingleDataDTO>>(responseInfo.ApiData);
                }
                catch (Exception ex)
                {
                    // Any parse error becomes this fixed text without the original message.
                    throw new Exception("CallAndReturnPresentationSimpleData: Erro ao deserializar data API OnPremisse.");
                }
            }
            else
            {

                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                throw new Exception(returnMessage);
            }
        }
        #endregion
        #region CallAndReturnPresentationMultiData
        /// <summary>
        /// Same flow as the simple-data call, yielding PresentationChartMultiDataDTO items.
        /// </summary>
        public static async Task<IEnumerable<PresentationChartMultiDataDTO>> CallAndReturnPresentationMultiData(string url, PresentationMultiDataViewModel presentationMultiDataViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();
            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, presentationMultiDataViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    return JsonConvert.DeserializeObject<IEnumerable<PresentationChartMultiDataDTO>>(responseInfo.ApiData);
                }
                catch (Exception ex)
                {

                    throw new Exception("CallAndReturnPresentationMultiData: Erro ao deserializar data API OnPremisse.");
                }
            }
            else
            {
                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                throw new Exception(returnMessage);
            }
        }
        #endregion
        #region CallAndReturnCalculateProcessingCostQuery
        /// <summary>
        /// Deserializes a single BuilderCalculateResultDTO, with the same throwing rules as the
        /// presentation calls.
        /// </summary>
        public static async Task<BuilderCalculateResultDTO> CallAndReturnCalculateProcessingCostQuery(string url, CalculateProcessingCostQueryViewModel calculateProcessingCostQueryViewModel)
        {
            CallConsumeApiResponseDTO responseInfo = new();
            responseInfo = await ConsumeApiWithoutToken.CallConsumeApi(url, calculateProcessingCostQueryViewModel);

            if (responseInfo.IsSuccess)
            {
                try
                {
                    return JsonConvert.DeserializeObject<BuilderCalculateResultDTO>(responseInfo.ApiData);
                }
                catch (Exception ex)
                {
                    throw new Exception("CallAndReturnCalculateProcessingCostQuery: Erro ao deserializar data API OnPremisse.");
                }
            }
            else
            {
                string returnMessage = string.IsNullOrEmpty(responseInfo.ApiData) ? responseInfo.ReturnMessage : responseInfo.ApiData;
                throw new Exception(returnMessage);
            }
        }
        #endregion
    }
}
