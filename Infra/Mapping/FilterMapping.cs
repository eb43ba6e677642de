/*
 * Maps Filter with required label, alias and data type text, an optional default value and an
 * optionality flag.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class FilterMapping : IEntityTypeConfiguration<Filter>
    {
        public void Configure(EntityTypeBuilder<Filter> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Label).HasMaxLength(50).IsRequired();
            builder.Property(c => c.Alias).HasMaxLength(50).IsRequired();
            builder.Property(c => c.DataType).HasMaxLength(20).IsRequired();
            // DefaultValue may be null and is capped at 1000 characters.
            builder.Property(c => c.DefaultValue).HasMaxLength(1000);
            // With no facets, IsOptional takes its nullability from its CLR type.
            builder.Property(c => c.IsOptional);
        }
    }
}
