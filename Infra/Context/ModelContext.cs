/*
 * Defines the Entity Framework Core context for the application, with one DbSet per persisted
 * domain type, from users, profiles and permissions through queries, notifications and goals to
 * presentations, dashboards and slideshows. The provider and connection come from the injected
 * options. When EF first builds the model it calls OnModelCreating, which applies the
 * IEntityTypeConfiguration classes found in this assembly, such as the mapping classes in
 * Infra.Mapping.
 */
using Domain.Classes;
using Infra.Mapping;
using Microsoft.EntityFrameworkCore;
using System;

namespace Infra.Context
{
    /// <summary>
    /// Callers query and save through the DbSet properties. By EF convention each property name,
    /// not the entity type name, becomes the default table name unless a mapping sets another.
    /// </summary>
    public class ModelContext : DbContext
    {
        /// <summary>
        /// Named Access while its entity type is AccessPermission, so by convention the table is
        /// Access and code reaches AccessPermission rows through context.Access.
        /// </summary>
        public virtual DbSet<AccessPermission> Access { get; set; }

        public virtual DbSet<Company> Company { get; set; }

        public virtual DbSet<Profile> Profile { get; set; }

        public virtual DbSet<PasswordHistory> PasswordHistory { get; set; }

        public virtual DbSet<User> User { get; set; }

        public virtual DbSet<PermissionScreen> PermissionScreen { get; set; }

        public virtual DbSet<Screen> Screen { get; set; }

        public virtual DbSet<MenuItem> MenuItem { get; set; }

        public virtual DbSet<Menu> Menu { get; set; }

        public virtual DbSet<Login> Login { get; set; }

        public virtual DbSet<Preferences> Preferences { get; set; }

        public virtual DbSet<Theme> Theme { get; set; }

        public virtual DbSet<Language> Language { get; set; }

        public virtual DbSet<LinkChangePassword> LinkChangePassword { get; set; }

        public virtual DbSet<PermissionRule> PermissionRule { get; set; }

        public virtual DbSet<EmailLayout> EmailLayout { get; set; }

        public virtual DbSet<AICompanyExtension> AICompanyExtension { get; set; }


        public virtual DbSet<Provider> Provider { get; set; }

        public virtual DbSet<DataSource> DataSource { get; set; }

        public virtual DbSet<Query> Query { get; set; }

        public virtual DbSet<QueryFields> QueryFields { get; set; }

        public virtual DbSet<Tag> Tag { get; set; }

        public virtual DbSet<Filter> Filter { get; set; }

        public virtual DbSet<Notifications> Notifications { get; set; }

        public virtual DbSet<NotificationsAddresseeEmails> NotificationsAddresseeEmails { get; set; }

        public virtual DbSet<NotificationsWeekDays> NotificationsWeekDays { get; set; }

        public virtual DbSet<EventType> EventType { get; set; }

        public virtual DbSet<EventTypeTranslation> EventTypeTranslation { get; set; }

        public virtual DbSet<EventEntity> EventEntity { get; set; }

        public virtual DbSet<EventEntityTranslation> EventEntityTranslation { get; set; }

        public virtual DbSet<EventParameter> EventParameter { get; set; }

        public virtual DbSet<EventParameterTranslation> EventParameterTranslation { get; set; }

        public virtual DbSet<QueryFiltersEventParametersMap> QueryFiltersEventParametersMap { get; set; }

        public virtual DbSet<NotificationsEntities> NotificationsEntities { get; set; }

        public virtual DbSet<LogNotifications> LogNotifications { get; set; }

        public virtual DbSet<Goal> Goal { get; set; }

        public virtual DbSet<GoalValidityPeriodValue> GoalValidityPeriodValue { get; set; }

        public virtual DbSet<GoalValue> GoalValue { get; set; }

        public virtual DbSet<GoalTag> GoalTag { get; set; }

        public virtual DbSet<Presentation> Presentation { get; set; }

        public virtual DbSet<PresentationChart> PresentationChart { get; set; }

        public virtual DbSet<PresentationChartGrouperFields> PresentationChartGrouperFields { get; set; }

        public virtual DbSet<PresentationTag> PresentationTag { get; set; }

        public virtual DbSet<PublishMenu> PublishMenu { get; set; }

        public virtual DbSet<PublishMenuProfile> PublishMenuProfile { get; set; }

        public virtual DbSet<Dashboard> Dashboard { get; set; }

        public virtual DbSet<DashboardPresentation> DashboardPresentation { get; set; }

        public virtual DbSet<DashboardProfile> DashboardProfile { get; set; }

        public virtual DbSet<Slideshow> Slideshow { get; set; }

        public virtual DbSet<SlideshowDashboard> SlideshowDashboard { get; set; }

        public virtual DbSet<SlideshowProfile> SlideshowProfile { get; set; }

        /// <summary>
        /// Options usually come from dependency injection. The generic type ties them to this
        /// context, so settings registered for another DbContext are not picked up.
        /// </summary>
        public ModelContext(DbContextOptions<ModelContext> options) : base(options) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Fails fast with a general Exception before any configuration call is made on the
            // builder.
            if (modelBuilder == null)
                throw new Exception("Erro no modelBuilder");

            // User's mapping is applied explicitly. The assembly scan on the next call also finds
            // UserMapping, so the same User settings are applied again and the result is
            // unchanged.
            modelBuilder.ApplyConfiguration(new UserMapping());

            // Scans the assembly that holds ModelContext and applies each IEntityTypeConfiguration
            // class with a parameterless constructor, so a new mapping class added there takes
            // effect without editing this method.
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(ModelContext).Assembly);

            base.OnModelCreating(modelBuilder);
        }
    }
}
