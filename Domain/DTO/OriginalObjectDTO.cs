namespace Domain.DTO
{
    /// <summary>
    /// Tratamento para retorno de dados da query no SP [dashboard.usp_getPresentationLastDaysCard]
    /// Os parâmetros da query não funcionavam como DTO
    /// </summary>
    public class OriginalObjectDTO
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Alias { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// TransformFromOriginalObject joins this with Alias as "Alias:Value".
        /// </summary>
        public string Value { get; set; }
    }
}
