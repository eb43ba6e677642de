/*
 * Maps presentations: Name and Type are required text capped at 100 characters, Description is
 * optional up to 500, and TemplateId is capped at 40. Company, DataSource, Query and Chart are
 * single references, and each Tags row carries a foreign key back to its presentation.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PresentationMapping : IEntityTypeConfiguration<Presentation>
{
    public void Configure(EntityTypeBuilder<Presentation> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Name)
            .HasMaxLength(100)
            .IsRequired();

        builder.Property(c => c.Description)
            .HasMaxLength(500);

        builder.Property(c => c.Type)
            .HasMaxLength(100)
            .IsRequired();

        builder.Property(c => c.TemplateId)
                    .HasMaxLength(40);

        builder.HasOne(c => c.Company);

        builder.HasOne(c => c.DataSource);

        builder.HasOne(c => c.Query);

        builder.HasOne(c => c.Chart);

        builder.HasMany(c => c.Tags);
    }
}
