/*
 * Maps rows that pair an event parameter with a query filter: both are single references with
 * convention-inferred foreign keys, and Id is the key.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class QueryFiltersEventParametersMapMapping : IEntityTypeConfiguration<QueryFiltersEventParametersMap>
{
    public void Configure(EntityTypeBuilder<QueryFiltersEventParametersMap> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.EventParameter);

        builder.HasOne(c => c.QueryFilter);
    }
}
