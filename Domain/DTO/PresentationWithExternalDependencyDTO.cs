using Domain.Classes;
using System.Collections.Generic;

namespace Domain.DTO
{
    /// <summary>
    /// DTO que representa Presentation e Query com suas informações
    /// relacionadas, é possível visualizar a quantidade de uso dessa
    /// apresentação em outras presentations, menus de notificações
    /// e em alertas ativos.
    /// </summary>
    public class PresentationWithExternalDependencyDTO
    {
        // --Presentation-- //
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        // --Virtual Key-- //
        // Chave estrangeira
        public int DataSourceId { get; set; }
        // Propriedade de navegação
        public DataSource DataSource { get; set; }

        // --Virtual Key-- //
        // Chave estrangeira
        /// <summary>
        /// Obs.: Já existe uma propriedade Query na classe Presentation,
        /// tive que criar esta váriável para conter o Id da Query
        /// </summary>
        public int QueryId { get; set; }
        /// <summary>
        /// Query fields are flattened next to QueryId instead of coming through a Query navigation
        /// property.
        /// </summary>
        public string QueryName { get; set; }
        public string QueryDescription { get; set; }
        public bool QueryIsActive { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Raw JSON text; nothing in this class parses or validates it.
        /// </summary>
        public string TableJson { get; set; }

        // --Virtual Key-- //
        // Chave estrangeira
        public int PresentationChartId { get; set; }

        // Propriedade de navegação
        public PresentationChart Chart { get; set; }
        /// <summary>
        /// Tags are plain strings here.
        /// </summary>
        public List<string> Tags { get; set; }

        // --Propriedade present em Presentation and calculated-- //
        public int TotalDashboardPresentation { get; set; }
        /// <summary>
        /// TotalDashboardPresentation and TotalPublishMenu are plain setters. Whoever builds this
        /// DTO has to fill both counts.
        /// </summary>
        public int TotalPublishMenu { get; set; }

        // --Propriedades de apoio-- //
        /// <summary>
        /// Indica se este relacionamento é visivel para o usuário,
        /// algumas relações como Notifications Queryfilter por
        /// exemplo, não é visivel para o usuário pois trata-se
        /// de uma relação em segundo nível que esta solta
        /// no BD, mas que não é visível diretamente
        /// </summary>
        public bool HasExternalDependency { get; set; }
        /// <summary>
        /// HasGoal is set independently, like HasExternalDependency. Neither flag is derived from
        /// the counts above.
        /// </summary>
        public bool HasGoal { get; set; }
    }
}
