using System;

namespace Domain.Classes
{
    /// <summary>
    /// Registers an API event for a company, with the token used to call it.
    /// </summary>
    public class ApiEventWms
    {
        /// <summary>
        /// Code of the api event WMS.
        /// </summary>
        public int ApiId { get; set; }

        /// <summary>
        /// Name of the api event WMS.
        /// </summary>
        public string ApiName { get; set; }

        /// <summary>
        /// Code of the company that the event belongs to
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// Url of the API method.
        /// </summary>
        public string ApiUrl { get; set; }

        /// <summary>
        /// Authorization token to use in API method call.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Author user
        /// </summary>
        public string CreateUser { get; set; }

        /// <summary>
        /// Creation date of the event.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="apiName"></param>
        /// <param name="companyId"></param>
        /// <param name="token"></param>
        /// <param name="createUser"></param>
        public ApiEventWms(string apiName, int companyId, string token, string createUser)
        {
            // ApiId and ApiUrl are not set here and keep their defaults until they are assigned
            // elsewhere.
            ApiName = apiName;
            CompanyId = companyId;
            Token = token;
            CreateUser = createUser;
            // Uses local server time, not UTC.
            CreateDate = DateTime.Now;
        }
    }
}
