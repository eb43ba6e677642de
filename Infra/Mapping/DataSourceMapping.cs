/*
 * Configures DataSource with a required name and connection string, API and authentication
 * settings, and references to one Company and one Provider.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class DataSourceMapping : IEntityTypeConfiguration<DataSource>
    {
        public void Configure(EntityTypeBuilder<DataSource> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Name).HasMaxLength(50).IsRequired();
            builder.Property(c => c.ProviderWmsFenleto);
            // The connection string must be present here and is capped at 2000 characters, the
            // same cap Company uses for its optional one.
            builder.Property(c => c.ConnectionString).HasMaxLength(2000).IsRequired();
            // These API and provider fields have no facets, so their length and nullability follow
            // convention.
            builder.Property(c => c.ApiUrlToken);
            builder.Property(c => c.ApiUsername);
            builder.Property(c => c.ApiPassword);
            builder.Property(c => c.TypeAuth);
            builder.Property(c => c.ProviderOnPremisseId);

            builder.HasOne(c => c.Company);
            builder.HasOne(c => c.Provider);
        }
    }
}
