/*
 * Maps query fields: Id is the key, ColumnName is required text of up to 200 characters, and
 * DataType is required text of up to 50 characters.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class QueryFieldsMapping : IEntityTypeConfiguration<QueryFields>
{
    public void Configure(EntityTypeBuilder<QueryFields> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.ColumnName)
            .HasMaxLength(200)
            .IsRequired();

        builder.Property(c => c.DataType)
            .HasMaxLength(50)
            .IsRequired();
    }
}
