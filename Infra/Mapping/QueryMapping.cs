/*
 * Maps stored queries: Name is required up to 100 characters, and Description is optional up to
 * 500. The cost flags, activity flag and dates take conventions. DataSource, Company and the two
 * author users are single references.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class QueryMapping : IEntityTypeConfiguration<Query>
{
    public void Configure(EntityTypeBuilder<Query> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Name)
            .HasMaxLength(100)
            .IsRequired();

        builder.Property(c => c.Description)
            .HasMaxLength(500);

        // SqlQuery is required and capped at 8000 characters, which fixes the largest SQL text a
        // row can store.
        builder.Property(c => c.SqlQuery)
            .HasMaxLength(8000)
            .IsRequired();

        builder.Property(c => c.ProcessingCost);

        builder.Property(c => c.IsActive);

        builder.Property(c => c.HasProcessingCostLimitWarning);

        builder.Property(c => c.IsProcessingCostLimitExceeded);

        builder.HasOne(c => c.DataSource);

        builder.Property(c => c.CreationDate);

        builder.Property(c => c.LastUpdateDate);

        builder.Property(c => c.TemplateId)
                    .HasMaxLength(40);

        builder.HasOne(c => c.Company);

        builder.HasOne(c => c.CreationAuthorUser);

        builder.HasOne(c => c.LastUpdateAuthorUser);

        // Tags, Filters and Fields have no inverse configured, so each related row carries a
        // foreign key back to its query.
        builder.HasMany(c => c.Tags);

        builder.HasMany(c => c.Filters);

        builder.HasMany(c => c.Fields);
    }
}
